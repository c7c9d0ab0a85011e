/*
 * Enumerations for blend modes, door and wheel states, and lens flare types.
 */
using UnityEngine;



public enum BlendMode
{
    Copy,
    Multiply,
    MultiplyDouble,
    Add,
    AddSmoooth,
    Blend
}
public enum DoorState
{
    BothClosed = 1,
    LeftOpen = 2,
    RightOpen = 3,
    LeftClosed = 4,
    RightClosed = 5
}
public enum WheelState
{
    Normal = 1,
    Left = 2,
    Right = 3
}

/// <summary>
/// BloomAndFlare gets the implicit value 0, ahead of Bloom at 1 and Flare at 2.
/// </summary>
public enum LensFlareTypes {BloomAndFlare,Flare = 2,Bloom = 1}
