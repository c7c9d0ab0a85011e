/// <summary>
/// Holds one pit stop: starting tires, box lap and changed tires.
/// </summary>
public class pitCluster {
    public int startingTires;
    public int boxLap;
    public int changedTires;

    public pitCluster() { }
}
