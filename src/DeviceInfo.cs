using UnityEngine;

/// <summary>
/// What the server asks the device for (UserREC.OnRequestDeviceInfo).
/// </summary>
public class DeviceInfo
{
    public string deviceUniqueIdentifier;
    public string deviceModel;
    public string operatingSystem;

    public DeviceInfo()
    {
        deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        deviceModel = SystemInfo.deviceModel;
        operatingSystem = SystemInfo.operatingSystem;
    }
}
