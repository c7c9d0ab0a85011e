// Stand-in for the IRDS racing plug-in's cameras and player controls: plain state, view cycling and control selection.
using System;
using UnityEngine;

public class IRDSCameraPosition : MonoBehaviour
{
	public float HeightDamping, RotationDamping;
}

public class IRDSCarCamera : MonoBehaviour
{
	public float distance;
	public float[] viewDistances; // one distance per view, set by the host
	public int currentView;

	public void changeView()
	{
		if (viewDistances == null || viewDistances.Length == 0) return;
		currentView = (currentView + 1) % viewDistances.Length;
		distance = viewDistances[currentView];
	}
}

public class IRDSPlayerControls : MonoBehaviour
{
	public enum ControlType { KeyboardARA, mobile }
	public ControlType controlType;
	public int mobileControlSelected;
	public int initializedControl = -1; // the mobile control whose inputs are live; -1 none

	public void ClearCurrentMobileInput() { initializedControl = -1; }
	public void InitializeInputs() { initializedControl = mobileControlSelected; }
}

public class IRDSUIMobileControls : MonoBehaviour
{
	public IRDSMobileControlsLayout[] mobileControlsLayouts = { new IRDSMobileControlsLayout() };
}

[Serializable]
public class IRDSMobileControlsLayout
{
	public float accelerometerDeadZone, steerSensitivity, LowPassKernelWidthInSeconds;
}
