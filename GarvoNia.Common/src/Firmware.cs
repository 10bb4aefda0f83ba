namespace GarvoNia.Common
{
    /// <summary>
    /// Event for handling firmware updates.
    /// </summary>
    public delegate void FirmwareUpdateEventHandler(FirmwareUpdateEventArgs e);
} // namespace GarvoNia.Common
