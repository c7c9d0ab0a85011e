/*
 * Sets up a follow camera once at startup: it builds a fixed offset from the inspector distance
 * and height, then copies that distance into an IRDSCarCamera on the same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmoothFollow : MonoBehaviour {
	private Camera m_camera;
	private float m_smoothTargetAngle = 0f;
	private float m_selfRotationAngle = 0f;
	private float m_selfHeight = 0f;
	public float HorizOb = 0f;
	public float VertiOb = 0f;
	private float adaptiveDistance = 0;
	private float moreLerping = 0;
	public static int ActiveTiltControl;
	private float oldRot = 0;




	public float distance = 10f;
	public float height = 5f;
	public float viewHeightRatio = 0.5f;
	private Transform target = null;
	[Space(5)]
	public float heightDamping = 2f;
	public float rotationDamping = 3f;
	[Space(5)]
	public bool followVelocity = true;
	public float velocityDamping = 5f;
	Vector3 m_smoothLastPos = Vector3.zero;
	Vector3 m_smoothVelocity = Vector3.zero;

	Vector3 targetOffset;
	protected Queue<Vector3> filterDataQueue = new Queue<Vector3>();
	public int filterLength = 20;
	private Rigidbody carRB;
	// Use this for initialization
	void Start () {
		// The offset runs along X, not Z: distance 10 and height 5 give (10, 5, 0).
		targetOffset = new Vector3 (distance, height, 0);
		// Needs an IRDSCarCamera on this GameObject; otherwise GetComponent returns null and this
		// line throws.
		GetComponent<IRDSCarCamera> ().distance = distance;
	}
}
