/*
 * Owns the game's single NetSocket, connecting at Start to the debug or release server according
 * to the build type, and reconnecting after a delay on connect failure or disconnection. Awake
 * first uses reflection to register a handler for every network event field, then creates the
 * socket and subscribes to its connection events and the authentication replies. Authentication is
 * sent only when one of the Authenticate methods is called; a success reply records the user and
 * sets IsAuthenticated, which disconnection clears.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;

public class DalrilinNet : DalrilinSingleton<DalrilinNet>
{
    /// <summary>
    /// Initialised with empty delegates so raising them needs no null check when nobody has
    /// subscribed.
    /// </summary>
    public static event Callback OnConnect    = delegate { };
    public static event Callback OnDisconnect = delegate { };



    [SerializeField]
    private float  timeReconnect    = 5.0f;
    [SerializeField]
	private string hostnameRelease  = "game-server.example";
    [SerializeField]
	private int    portRelease      = 55000;
    [SerializeField]
	private string hostnameDebug    = "game-server.example";
    [SerializeField]
	private int    portDebug        = 55100;


	
	/// <summary>
	/// Null until Awake runs, so the Authenticate methods depend on Awake having run first.
	/// </summary>
	public static NetSocket Socket { get; private set; }

    public static bool IsAuthenticated { get; private set; }
    public static uint UserID { get; private set; }
    public static AuthenticationType AuthenticationType { get; private set; }



    public static void AuthenticateWithDevice()
    {
        // The reply is handled by the UserREC authentication handlers subscribed in Awake.
        Socket.Send(UserREC.OnAuthenticateWithDevice.Call(
            Dalrilin.VersionCode,
            Dalrilin.Platform,
            SystemInfo.deviceUniqueIdentifier));
    }

    public static void AuthenticateWithFacebook()
    {
        Socket.Send(UserREC.OnAuthenticateWithFacebook.Call(
            Dalrilin.VersionCode,
            Dalrilin.Platform,
            SystemInfo.deviceUniqueIdentifier,
            FB.UserId,
            FB.AccessToken));
    }

    public static void AuthenticateWithGameService()
    {
        Socket.Send(UserREC.OnAuthenticateWithGooglePlus.Call(Dalrilin.VersionCode, Dalrilin.Platform, SystemInfo.deviceUniqueIdentifier, Social.localUser.id, Social.localUser.userName));
    }



    private void Awake()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();

        foreach (System.Type type in assembly.GetTypes())
        {
            FieldInfo[] fieldInfos = type.GetFields();

            // Only the first public field of type NetInterface in a type is used; types without
            // one are skipped.
            int interfaceIndex = -1;
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                if (fieldInfos[i].FieldType == typeof(NetInterface))
                {
                    interfaceIndex = i;
                    break;
                }
            }

            if (interfaceIndex != -1)
            {
                // GetValue with null reads a static field, so the interface and the event fields
                // are read as static, already initialised values.
                NetInterface @interface = (NetInterface)fieldInfos[interfaceIndex].GetValue(null);

                // Find events and assign invokers.
                for (int i = 0; i < fieldInfos.Length; i++)
                {
                    if (typeof(NetEventBase).IsAssignableFrom(fieldInfos[i].FieldType))
                    {
                        NetEventBase netEvent = (NetEventBase)fieldInfos[i].GetValue(null);

                        // Binds the event object's Trigger method as a delegate taking the socket
                        // and stream, stored under the event's ID in the interface's invokers.
                        Callback<NetSocket, NetStream> @delegate = (Callback<NetSocket, NetStream>)System.Delegate.CreateDelegate(typeof(Callback<NetSocket, NetStream>), netEvent, "Trigger");
                        
                        @interface.invokers.Add(netEvent.ID, @delegate);
                    }
                }
            }
        }

        // The socket lives on a child GameObject of this one, so destroying this object destroys
        // it too.
        Socket = new GameObject("NetSocket") { transform = { parent = transform } }.AddComponent<NetSocket>();
        Socket.Interface = UserREC.Interface;
        Socket.OnConnectSuccess += Socket_OnConnectSuccess;
        Socket.OnConnectFail    += Socket_OnConnectFail;
        Socket.OnDisconnect     += Socket_OnDisconnect;

        UserREC.OnAuthenticateSuccess  += UserREC_OnAuthenticateSuccess;
        UserREC.OnAuthenticateFail     += UserREC_OnAuthenticateFail;
        UserREC.OnRequestDeviceInfo    += UserREC_OnRequestDeviceInfo;
    }

    private void Start()
    {
        Connect();
    }

    private void Socket_OnConnectSuccess(NetSocket netSocket)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[DalrilinNet]: Connected.");

        OnConnect();
    }

    private void Socket_OnConnectFail(NetSocket netSocket)
    {
        if (Debug.isDebugBuild)
            Debug.LogError("[DalrilinNet]: Failed to connect. Retrying in " + timeReconnect + " seconds...");

        Coroutine.Create(this, CoroutineReconnect());
    }

    private void Socket_OnDisconnect(NetSocket netSocket)
    {
        if (Debug.isDebugBuild)
            Debug.LogError("[DalrilinNet]: Disconnected. Retrying in " + timeReconnect + " seconds...");

        // The flag is cleared before OnDisconnect is raised, so its subscribers already see
        // IsAuthenticated as false.
        Coroutine.Create(this, CoroutineReconnect());
        
        IsAuthenticated = false;
        
        OnDisconnect();
    }

    private void UserREC_OnAuthenticateSuccess(NetSocket netSocket, uint userID, string displayname, AuthenticationType authenticationType)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[DalrilinNet]: Authenticated as (" + userID + ") " + displayname + ".");

        AuthenticationType = authenticationType;
        UserID = userID;

        IsAuthenticated = true;
    }

    private void UserREC_OnAuthenticateFail(NetSocket netSocket)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[DalrilinNet]: Failed to authenticate.");
    }

    private void UserREC_OnRequestDeviceInfo(NetSocket netSocket)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[DalrilinNet]: Sending device info.");

        netSocket.Send(UserREC.OnReplyDeviceInfo.Call(new DeviceInfo()));
    }

    private void Connect()
    {
        if (Debug.isDebugBuild)
        {
            // The port fields are cast to ushort, so values above 65535 wrap; 65536, for example,
            // becomes 0.
            Socket.Connect(hostnameDebug, (ushort)portDebug);
        }
        else
        {
            Socket.Connect(hostnameRelease, (ushort)portRelease);
        }
    }

    private IEnumerator CoroutineReconnect()
    {
        // A float yield is handled by DalrilinCoroutine as a wait of that many seconds.
        yield return timeReconnect;

        Connect();
    }
}
