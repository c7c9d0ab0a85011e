/*
 * Keeps a three-way graphics choice (-1 low, 0 mid, 1 high) saved in PlayerPrefs under
 * "GraphicsLevel". Each choice applies a Unity quality level and frame-rate cap and highlights its
 * button. Awake restores a saved choice through the same onSet methods the buttons call. Each
 * onSet method applies and saves the choice and records it in state. FixedUpdate then repaints the
 * buttons from state on every physics step.
 */
using UnityEngine;
using IRDS;

public class HandleGraphicsQuality : MonoBehaviour {

	public static int rivalsNumber = 6;

	public UIButton lowBut;
	public UIButton midBut;
	public UIButton hiBut;

	/// <summary>
	/// Starts at 0, so with no saved key the mid button is highlighted even though no quality level
	/// was applied.
	/// </summary>
	private int state = 0;

	void Awake () {
		// A missing key, or a saved value other than -1, 0 or 1, leaves the current quality
		// settings untouched.
		if (PlayerPrefs.HasKey("GraphicsLevel")) {
			int graphLvl = PlayerPrefs.GetInt("GraphicsLevel");
			if (graphLvl == -1) {
				onSetLow();
			}
			if (graphLvl == 0) {
				onSetMid();
			}
			if (graphLvl == 1) {
				onSetHigh();	
			}
		}
	}

	public void onSetLow () {
		QualitySettings.SetQualityLevel(2);
		Application.targetFrameRate = 30;
		PlayerPrefs.SetInt("GraphicsLevel",-1);
		lowBut.SetState(UIButtonColor.State.Normal,true);
		midBut.SetState(UIButtonColor.State.Disabled,false);
		hiBut.SetState(UIButtonColor.State.Disabled,false);
		state = -1;
	}

	public void onSetMid () {
		Application.targetFrameRate = 30;
		QualitySettings.SetQualityLevel(4);
		PlayerPrefs.SetInt("GraphicsLevel",0);
		lowBut.SetState(UIButtonColor.State.Disabled,true);
		midBut.SetState(UIButtonColor.State.Normal,true);
		hiBut.SetState(UIButtonColor.State.Disabled,true);
		state = 0;
	}

	public void onSetHigh () {
		Application.targetFrameRate = 60;
		QualitySettings.SetQualityLevel(5);
		PlayerPrefs.SetInt("GraphicsLevel",1);
		lowBut.SetState(UIButtonColor.State.Disabled,true);
		midBut.SetState(UIButtonColor.State.Disabled,true);
		hiBut.SetState(UIButtonColor.State.Normal,true);
		state = 1;
	}

	private void constantlySetButtonColor(){
		// Disables all three first, then restores the one matching state, so only that one shows
		// Normal; any other state leaves all three disabled.
		lowBut.SetState(UIButtonColor.State.Disabled,true);
		midBut.SetState(UIButtonColor.State.Disabled,true);
		hiBut.SetState(UIButtonColor.State.Disabled,true);
		if (state == -1) {
			lowBut.SetState(UIButtonColor.State.Normal,true);
		}
		if (state == 0) {
			midBut.SetState(UIButtonColor.State.Normal,true);
		}
		if (state == 1) {
			hiBut.SetState(UIButtonColor.State.Normal,true);
		}
	}

	void FixedUpdate () {
		constantlySetButtonColor();
	}
}
