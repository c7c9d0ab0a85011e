/*
 * Rewrites the entry's third-child label with the track length and the best lap saved in
 * PlayerPrefs for track tno.
 */
using UnityEngine;
using UnityEngine.UI;

public class trackno : MonoBehaviour
{
	public int tno;
    void Start()
    {
        string descr = (transform.GetChild(2).GetComponent<UILabel>().text);
        Debug.Log(descr);
        // This placeholder is kept when no lap is saved under a key such as "5lap" for tno 5.
        string lapTime =  "--:--.---";
        if (PlayerPrefs.HasKey(tno.ToString() + "lap")) {
            lapTime = FormatTime(PlayerPrefs.GetFloat(tno.ToString() + "lap"));
        }
        transform.GetChild(2).GetComponent<UILabel>().text = "Length: " + ConstLabels.tracksLengths[tno] + " m\nLap Record: " + lapTime;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Uses the same minutes:seconds:milliseconds layout as the results screen.
    /// </summary>
    private string FormatTime(float time)
    {
        int intTime = (int)time;
        int minutes = intTime / 60;
        int seconds = intTime % 60;
        int milliseconds = (int)(time * 1000);
        milliseconds = milliseconds % 1000;
        string timeText = string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
        return timeText;
    }
}
