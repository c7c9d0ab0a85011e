/// <summary>
/// Holds a list of pit stops as pitCluster entries.
/// </summary>
public class tenLapsBattery
{
    public pitCluster[] stopList;
    public tenLapsBattery() { }
}
