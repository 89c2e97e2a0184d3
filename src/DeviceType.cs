/// <summary>
/// Screen class of the device; ads are chosen per device type.
/// </summary>
public enum DeviceType
{
    Phone,
    Tablet,
    UnknownDevice
}
