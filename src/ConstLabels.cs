/// <summary>
/// Fixed track data, in levelCorr order (melbourne .. dubai).
/// </summary>
public static class ConstLabels
{
	// Published circuit lengths in metres.
	public static int[] tracksLengths = new int[] { 5278, 5451, 5412, 4657, 3337, 4361, 4318, 5891, 4574, 4381, 7004, 5793, 5807, 4309, 5390 };
}
