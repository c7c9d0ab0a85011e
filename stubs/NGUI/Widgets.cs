// Stand-in for the NGUI UI plug-in: widgets (label, sprite, texture), slider, button states and NGUITools.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	// An edge anchored to a target: relative (0..1 across the target) plus an absolute offset.
	// A struct, so a copied widget gets its own anchors.
	public struct Anchor
	{
		public Transform target;
		public float relative, absolute;

		public void Set (Transform t, float rel, float abs) { target = t; relative = rel; absolute = abs; }
	}

	public Color color = Color.white;
	public int depth;
	public Anchor leftAnchor, rightAnchor, bottomAnchor, topAnchor;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget { public string text = ""; }

public class UISprite : UIWidget { }

public class UITexture : UIWidget { public Texture mainTexture; }

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state { get; set; }

	// instant only chooses between fading and snapping the colour; the state is what matters here.
	public void SetState (State state, bool instant) { this.state = state; }
}

public class UIButton : UIButtonColor { }

public static class NGUITools
{
	// Both ends included (the engine's int Random.Range excludes max).
	public static int RandomRange (int min, int max) { return min == max ? min : Random.Range(min, max + 1); }
}
