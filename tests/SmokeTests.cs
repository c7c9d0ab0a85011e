using Xunit;

public class SmokeTests
{
	[Fact]
	public void LapLabel()
	{
		var s = Race.Start().Green();
		s.Lap(s.player);
		Assert.Equal("Lap 2/3", s.hud.playerLap.text);
		Assert.Equal("01:00:00", s.hud.lastLap.text);
	}
}
