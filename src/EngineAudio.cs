using UnityEngine;

/// <summary>
/// The car's engine sound: the pitch follows the drivetrain's rpm, the volume the camera's distance.
/// </summary>
public class EngineAudio : MonoBehaviour
{
	// The car the player hears.
	public bool playerCar;
	public float minPitch = 0.5f;
	public float maxPitch = 2f;
	public float maxRpm = 15000f;
	public float maxDistance = 20f;
	public float minVolume = 0.2f;

	private AudioSource source;
	private IRDSDrivetrain drivetrain;

	// The HUD may set the volume before Start runs.
	private AudioSource Source
	{
		get
		{
			if (source == null)
				source = GetComponent<AudioSource>();
			return source;
		}
	}

	void Start()
	{
		drivetrain = GetComponent<IRDSDrivetrain>();
	}

	void Update()
	{
		if (Source == null || drivetrain == null)
			return;
		Source.pitch = minPitch + drivetrain.Rpm / maxRpm * (maxPitch - minPitch);
	}

	// Nearer cameras hear the engine louder.
	public void onCamChanged(float distance)
	{
		if (Source != null)
			Source.volume = Mathf.Clamp(1f - distance / maxDistance, minVolume, 1f);
	}
}
