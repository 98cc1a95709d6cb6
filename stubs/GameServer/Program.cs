// Stand-in for the game's own server: a plain loopback TCP server that speaks the game's NetStream
// frames, answers UserREC's authenticate, config and log-event requests, and asks an authenticated
// game for its device info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class GameServer
{
    private static string configFolder;
    // One user per (authentication type, the id the request carries).
    private static readonly Dictionary<(AuthenticationType, string), uint> userIDs = new Dictionary<(AuthenticationType, string), uint>();

    private static readonly Dictionary<int, AuthenticationType> authenticateTypes = new Dictionary<int, AuthenticationType>
    {
        { UserREC.OnAuthenticateWithDevice.ID, AuthenticationType.Device },
        { UserREC.OnAuthenticateWithDorvoLia.ID, AuthenticationType.DorvoLia },
        { UserREC.OnAuthenticateWithFacebook.ID, AuthenticationType.Facebook },
        { UserREC.OnAuthenticateWithGooglePlus.ID, AuthenticationType.GooglePlus },
        { UserREC.OnAuthenticateWithGameCenter.ID, AuthenticationType.GameCenter },
    };

    /// <summary>
    /// GameServer &lt;port&gt; &lt;configFolder&gt;. A configuration named N is served from the file
    /// N.json in the folder.
    /// </summary>
    public static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        configFolder = args[1];

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("[GameServer]: Listening on " + listener.LocalEndpoint + ", configs from " + Path.GetFullPath(configFolder) + ".");

        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private static void Serve(TcpClient client)
    {
        Console.WriteLine("[GameServer]: Client connected.");

        using (client)
        using (NetworkStream network = client.GetStream())
        {
            try
            {
                byte[] length = new byte[4];
                while (true)
                {
                    network.ReadExactly(length, 0, 4);
                    int size = BitConverter.ToInt32(length, 0);
                    if (size == 0) continue;

                    NetStream stream = new NetStream();
                    stream.Resize(size);
                    network.ReadExactly(stream.Data, 4, size);
                    stream.Seek(0);

                    NetStream[] replies = Answer(stream);
                    if (replies != null)
                        foreach (NetStream reply in replies) network.Write(reply.Data, 0, reply.Size + 4);
                }
            }
            catch (IOException)
            {
            }
        }

        Console.WriteLine("[GameServer]: Client disconnected.");
    }

    private static NetStream[] Answer(NetStream stream)
    {
        int id;
        stream.Read(out id);

        if (authenticateTypes.ContainsKey(id))
        {
            // Each request carries the version code, the platform and the device's id; all but the
            // device's then carry the account's id.
            int versionCode;
            string platform, account;
            stream.Read(out versionCode);
            stream.Read(out platform);
            stream.Read(out account);
            if (id != UserREC.OnAuthenticateWithDevice.ID) stream.Read(out account);

            uint userID;
            lock (userIDs)
            {
                if (!userIDs.TryGetValue((authenticateTypes[id], account), out userID))
                    userIDs[(authenticateTypes[id], account)] = userID = (uint)userIDs.Count + 1;
            }
            Console.WriteLine("[GameServer]: Authenticated user " + userID + " (" + authenticateTypes[id] + ").");
            return new[] { UserREC.OnAuthenticateSuccess.Call(userID, "Player " + userID, authenticateTypes[id]), UserREC.OnRequestDeviceInfo.Call() };
        }

        if (id == UserREC.OnRequestConfig.ID)
        {
            string name;
            int time;
            stream.Read(out name);
            stream.Read(out time);

            string path = Path.Combine(configFolder, name + ".json");
            if (!File.Exists(path)) return null;

            int modified = (int)new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds();
            if (modified <= time) return null;

            Console.WriteLine("[GameServer]: Sending config " + name + ".");
            return new[] { UserREC.OnReplyConfig.Call(name, File.ReadAllText(path), modified) };
        }

        if (id == UserREC.OnLogEvent.ID)
        {
            string name;
            int timestamp;
            Dictionary<string, string> arguments;
            stream.Read(out name);
            stream.Read(out timestamp);
            stream.Read(out arguments);

            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in arguments) pairs.Add(pair.Key + "=" + pair.Value);
            Console.WriteLine("[GameServer]: Event " + name + " at " + timestamp + " {" + string.Join(", ", pairs) + "}.");
            return new[] { UserREC.OnLogEventSuccess.Call() };
        }

        if (id == UserREC.OnReplyDeviceInfo.ID)
        {
            DeviceInfo info;
            stream.Read(out info);
            Console.WriteLine("[GameServer]: Device " + info.deviceUniqueIdentifier + ": " + info.deviceModel + ", " + info.operatingSystem + ".");
        }

        return null;
    }
}
