/*
 * Tonemapping operator choices and a mobile or standard quality level.
 */
namespace AmplifyColor
{
	public enum Tonemapping
	{
		Disabled,
		Photographic,
		FilmicHable,
		FilmicACES
	}

	public enum Quality
	{
		Mobile,
		Standard
	}
}
