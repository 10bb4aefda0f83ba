namespace GarvoNia.Common.sytaZo.Units
{
    /// <summary>
    /// What an MA20 module's switch input is read as.
    /// </summary>
    public enum Units
    {
        Voltage,
        Resistance,
    }
}
