namespace GarvoNia.Chassis
{
    /// <summary>
    /// Where a recorded channel's sensor sits, as RunModulePosition reports it.
    /// </summary>
    public enum SensorLocation
    {
        Unknown = 0,
        Lower = 1,
        Upper = 2,
    }
}
