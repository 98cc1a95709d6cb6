/// <summary>
/// Which login the server accepted, one per authenticate request in UserREC.
/// </summary>
public enum AuthenticationType
{
    Device,
    DorvoLia,
    Facebook,
    GooglePlus,
    GameCenter
}
