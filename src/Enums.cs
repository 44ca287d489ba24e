namespace PelvaLix
{
    public enum SurfaceType
    {
        Asphalt,
        Grass,
        Sand,
        Earth,
        Snow,
        Ice
    }

    /// <summary>
    /// The native wheel slot: the front axle uses 0 and 1, the rear axle 2 and 3.
    /// </summary>
    public enum WheelIndex
    {
        FrontLeft,
        FrontRight,
        RearLeft,
        RearRight
    }

    public enum GearType
    {
        RearWheelDrive,
        FrontWheelDrive,
        AllWheelDrive
    }

    public enum GearShiftType
    {
        Manual,
        Automatic
    }

    public enum SuspensionType
    {
        Independent,
        SolidAxle
    }

    public enum TyreType
    {
        Road,
        Sport
    }
}
