// Stand-in for the NGUI UI plug-in: tweens driven each frame while enabled (UITweener, TweenScale).
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public Direction direction = Direction.Forward;
	public float tweenFactor;

	public void PlayForward () { Play(Direction.Forward); }

	public void PlayReverse () { Play(Direction.Reverse); }

	void Play (Direction dir) { direction = dir; enabled = true; }

	// Moves the factor toward the end of the play direction and stops there.
	protected void Update ()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		tweenFactor = Mathf.Clamp01(tweenFactor + step * (int)direction);
		OnUpdate(tweenFactor);
		if (tweenFactor == (direction == Direction.Forward ? 1f : 0f)) enabled = false;
	}

	protected abstract void OnUpdate (float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate (float factor) { transform.localScale = from + (to - from) * factor; }
}
