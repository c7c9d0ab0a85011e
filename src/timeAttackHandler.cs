/*
 * Shows the Time Attack results for the track chosen in MenuUIAnimator. Start submits the locally
 * stored best lap to that track's Google Play leaderboard, sets the title and requests both the
 * leaderboard and its top scores. Two event handlers, each removed after it runs, fill in the
 * player's rank, name and best lap and the classification rows. Scores travel as milliseconds and
 * are displayed through FormatTime.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;

public class timeAttackHandler : MonoBehaviour
{
    public UILabel gpTitle;
    public UILabel myRank;
    public UILabel myBestLap;
    public UILabel myName;

    private string infoRank;

    public UILabel[] classifTimes;
    public UILabel[] classifAliases;

    string firstTitle = "Time Attack results- ";

    int levelNumber;

    GPLeaderBoard loadedLeaderboard;

    string[] levelCorr = new string[] { "melbourne", "shangai", "sakhir", "barcellona", "monaco", "montreal", "a1ring", "silverstone", "hockenheim", "hungaroring", "spa", "monza", "suzuka", "interlagos", "dubai" };
    /// <summary>
    /// Indexed by track number, so track 2 shows "Bahrein GP".
    /// </summary>
    string[] title = new string[] { "Australian GP", "Chinese GP", "Bahrein GP", "Spanish GP", "Monaco GP", "Canadian GP", "Austrian GP", "British GP", "German GP", "Hungarian GP", "Belgian GP", "Italian GP", "Japanese GP", "Brazilian GP", "Emirates GP" };

    void Start()
    {
        setFastestLap();
        levelNumber = MenuUIAnimator.trackNumber;
        gpTitle.text = firstTitle + title[levelNumber];

        RetrieveRankingPosition(MenuUIAnimator.leaderboardsSt[MenuUIAnimator.trackNumber]);
    }

    private void RetrieveRankingPosition(string leaderBoardId)
    {
        // Each handler is attached before its request and detaches itself when it fires, so it
        // runs once per request.
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
        Singleton<GooglePlayManager>.Instance.LoadLeaderBoards();
        GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;
        // Asks for up to 10 all-time global scores, which arrive through
        // ActionScoreRequestReceived.
        Singleton<GooglePlayManager>.Instance.LoadTopScores(leaderBoardId, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 10);
    }

    private void OnLeaderBoardsLoaded(GooglePlayResult result)
    {
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;

        if (result.IsSucceeded)
        {
            string lbId = MenuUIAnimator.leaderboardsSt[MenuUIAnimator.trackNumber];
            GPLeaderBoard curLeaderboard = Singleton<GooglePlayManager>.Instance.GetLeaderBoard(lbId);
            int rank = curLeaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).Rank;

            myRank.text = rank.ToString();
            infoRank = myRank.text;
            myName.text = curLeaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).Player.name;

            // LongScore holds milliseconds, so dividing by 1000 gives seconds: 83500 becomes 83.5,
            // shown as "01:23:500".
            float myTime = Convert.ToSingle(curLeaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);
            myTime /= 1000f;
            myBestLap.text = FormatTime(myTime);

        } else
        {
            // A failed load shows placeholder text in place of the player data.
            infoRank = "NA";
            myRank.text = "NA";
            myName.text = "Disconnected";
            myBestLap.text = "--:--.--";
        }
    }

    public void setFastestLap()
    {
        // The best lap is stored in seconds under a key such as "3lap" for track 3 and is sent as
        // whole milliseconds, so 83.5 becomes 83500. With no stored key, GetFloat returns 0 and 0
        // is submitted.
        Singleton<GooglePlayManager>.Instance.SubmitScore(MenuUIAnimator.leaderboardsSt[MenuUIAnimator.trackNumber], (long)(PlayerPrefs.GetFloat(MenuUIAnimator.trackNumber + "lap")*1000));
    }

    private void ActionScoreRequestReceived(GooglePlayResult result)
    {
        if (result.IsSucceeded)
        {
            loadedLeaderboard = Singleton<GooglePlayManager>.Instance.GetLeaderBoard(
                MenuUIAnimator.leaderboardsSt[MenuUIAnimator.trackNumber]);

                Debug.Log("Scores loaded, we can not print score list");
                // Fills rows 0 to 8. A row whose score or player is missing keeps its previous
                // text.
                for (int i = 0; i < 9; i++) {
                GPScore s = loadedLeaderboard.GetScore(i, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
                if (s != null)
                {
                    GooglePlayerTemplate player = Singleton<GooglePlayManager>.Instance.GetPlayerById(s.playerId);
                    if (player != null)
                    {
                        float myTime = Convert.ToSingle(s.LongScore);
                        myTime /= 1000f;
                        classifTimes[i].text = FormatTime(myTime);
                        classifAliases[i].text = s.Player.name;
                    }
                    else    
                        Debug.Log("...");
                }
                }
            
        }

        // Detaches whether or not the request succeeded.
        GooglePlayManager.ActionScoresListLoaded -= ActionScoreRequestReceived;
            
    }

    private string FormatTime(float time)
    {
        // Minutes and seconds come from the whole part, and milliseconds from the fraction. For
        // 83.5, 83 gives 1 and 23, and (int)83500 % 1000 gives 500.
        int intTime = (int)time;
        int minutes = intTime / 60;
        int seconds = intTime % 60;
        int milliseconds = (int)(time * 1000);
        milliseconds = milliseconds % 1000;
        string timeText = string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
        return timeText;
    }

    public void GoToMenu()
    {
        MenuUIAnimator.sceneToLoad = "MainMenu";
        // Removes 3DTRACK explicitly, records MainMenu in sceneToLoad, and then switches to the
        // loading scene.
        Destroy(GameObject.Find("3DTRACK"));
        SceneManager.LoadScene("loadingScene");
    }
}
