/// <summary>
/// The kind of a friend's request: Send when the friend asks for energy and we send it, Receive
/// when the friend has sent energy to us.
/// </summary>
public enum RequestType
{
    Send,
    Receive
}
