/*
 * Declares the shared NetInterface and the named network events, each built from a four-character
 * string and fixed argument types. A sender builds a stream with an event's Call and hands it to
 * NetSocket.Send. On the receiving side, handlers attached with + get the arguments read back in
 * the same order. Events are laid out in pairs by name, such as OnRequestTime and OnReplyTime.
 */
using System.Collections.Generic;

public class UserREC
{
    /// <summary>
    /// Static, so every socket given this interface shares one id-to-invoker table.
    /// </summary>
    public static NetInterface Interface = new NetInterface();

    /// <summary>
    /// Its arguments are written as int, string, string, and a handler receives them in that order.
    /// </summary>
    public static NetEvent<int, string, string> OnAuthenticateWithDevice = new NetEvent<int, string, string>("apwd");

    public static NetEvent<int, string, string, string, string> OnAuthenticateWithDorvoLia = new NetEvent<int, string, string, string, string>("apwe");

    public static NetEvent<int, string, string, string, string> OnAuthenticateWithFacebook = new NetEvent<int, string, string, string, string>("apwf");

    public static NetEvent<int, string, string, string, string> OnAuthenticateWithGooglePlus = new NetEvent<int, string, string, string, string>("apgp");

    public static NetEvent<int, string, string, string, string> OnAuthenticateWithGameCenter = new NetEvent<int, string, string, string, string>("apgc");

    public static NetEvent<uint, string, AuthenticationType> OnAuthenticateSuccess = new NetEvent<uint, string, AuthenticationType>("auxs");

    public static NetEvent OnAuthenticateFail = new NetEvent("auxf");

    public static NetEvent OnRequestDeviceInfo = new NetEvent("rqdi");

    public static NetEvent<DeviceInfo> OnReplyDeviceInfo = new NetEvent<DeviceInfo>("rpdi");

    public static NetEvent OnRequestTime = new NetEvent("rqtm");

    public static NetEvent<uint> OnReplyTime = new NetEvent<uint>("rptm");

    /// <summary>
    /// The dictionary travels as one argument, so NetStream must be able to write and read
    /// Dictionary&lt;string, string&gt;.
    /// </summary>
    public static NetEvent<string, int, Dictionary<string, string>> OnLogEvent = new NetEvent<string, int, Dictionary<string, string>>("lgev");

    public static NetEvent OnLogEventSuccess = new NetEvent("lexs");

    public static NetEvent OnLogEventFail = new NetEvent("lexf");

    public static NetEvent<string, int> OnSubmitHighscore = new NetEvent<string, int>("sbhs");

    public static NetEvent OnSubmitHighscoreSuccess = new NetEvent("shxs");

    public static NetEvent OnSubmitHighscoreFail = new NetEvent("shxf");

    public static NetEvent<string, int> OnRequestHighscore = new NetEvent<string, int>("rqhs");

    /// <summary>
    /// With five arguments this event uses the T0 to T4 form, and each list is written by a single
    /// Write call.
    /// </summary>
    public static NetEvent<string, List<string>, List<int>, int, int> OnRequestHighscoreSuccess = new NetEvent<string, List<string>, List<int>, int, int>("rhxs");

    public static NetEvent OnRequestHighscoreFail = new NetEvent("rhxf");

    public static NetEvent<string, int> OnRequestConfig = new NetEvent<string, int>("rqcf");

    /// <summary>
    /// Carries two strings and an int, one string more than OnRequestConfig.
    /// </summary>
    public static NetEvent<string, string, int> OnReplyConfig = new NetEvent<string, string, int>("rpcf");

    public static NetEvent<string> OnDebugMessage = new NetEvent<string>("dbgm");
}
