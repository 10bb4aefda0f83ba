namespace GarvoNia.Chassis.Common
{
    /// <summary>
    /// Product and firmware family of the program, a chassis or a module. The update service's
    /// model codes and the names the screens use for the same product are aliases.
    /// </summary>
    public enum ProductIDs
    {
        Unknown = -1,
        CrystalControl = 0,
        sytaZo = 1,
        NV4444 = sytaZo,
        NVA5 = 2,
        PM = 3,
        PM3333 = PM,
        RTD100 = 4,
        MA20 = 5,
        BARO = 6,
        /// <summary>
        /// What a BARO module reports while its firmware is missing or corrupt.
        /// </summary>
        DEFAULT_MODULE_BARO = 7,
    }
}
