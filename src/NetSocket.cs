/*
 * Runs one TCP connection inside a Unity object: socket completion callbacks, which can run off
 * the main thread, only set flags and advance a byte count, and Update acts on them. Incoming
 * bytes gather in a growable buffer where each message is a 4-byte length followed by that many
 * bytes. Update splits out whole messages, reads an event id from each and passes it to
 * Interface.Fire. Connect resolves the host in a coroutine, Disconnect swaps in a fresh socket,
 * and Update sends an empty stream once more than five seconds pass without a send.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

using UnityEngine;

public class NetSocket : MonoBehaviour
{
    private Socket socket;

    /// <summary>
    /// Received bytes: buffer[0..4) holds the next message's length prefix, and size counts the
    /// valid bytes from index 0.
    /// </summary>
    private byte[] buffer = new byte[1024];
    private bool waitingForConnect = false;
    private bool waitingForReceive = false;
    private bool errorOccured = false;
    /// <summary>
    /// Seconds since the last Send; Send resets it, so any outgoing message also puts off the
    /// heartbeat.
    /// </summary>
    private float timeHeartbeat = 0f;
    int size = 0;

    /// <summary>
    /// Each event starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Callback<NetSocket> OnConnectSuccess = delegate(NetSocket s) { };

    public event Callback<NetSocket> OnConnectFail = delegate(NetSocket s) { };

    public event Callback<NetSocket> OnDisconnect = delegate(NetSocket s) { };

    public string IP
    {
        get { return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString(); }
    }

    public ushort Port
    {
        get { return (ushort)((IPEndPoint)socket.RemoteEndPoint).Port; }
    }

    public NetInterface Interface
    {
        get;
        set;
    }

    public object CustomData
    {
        get;
        set;
    }

    /// <summary>
    /// True once the whole payload named by the prefix is buffered; for example, prefix 10 with
    /// size 18 gives Available 14 and true, but with size 10 it gives Available 6 and false.
    /// </summary>
    public bool HasMessage
    {
        get { return Available > 0 && Expected >= 0 && !(Expected > Available); }
    }

    public int Expected
    {
        get
        {
            // Below 4 bytes the prefix is incomplete, so both Expected and Available report 0.
            if (size < 4) return 0;
            // BitConverter reads in this machine's byte order, so the peer must write the prefix
            // in the same order.
            return BitConverter.ToInt32(buffer, 0);
        }
    }

    public int Available
    {
        get
        {
            if (size < 4) return 0;
            return size - 4;
        }
    }

    public bool IsConnected
    {
        get { return socket.Connected; }
    }

    public void Connect(string hostname, ushort port)
    {
        Coroutine.Create(this, ConnectCoroutine(hostname, port));
    }

    public void Disconnect()
    {
        // The next socket is made before this one closes, so that the receive the close ends is
        // known as the old socket's and not taken for an error of the next connection.
        Socket closed = socket;
        Awake();
        closed.Close(3000);
        size = 0;
        OnDisconnect(this);
    }

    public void Send(NetStream stream)
    {
        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
        // Sends the 4 header bytes plus Size payload bytes from the start of Data.
        args.SetBuffer(stream.Data, 0, stream.Size + 4);
        args.Completed += Send_OnCompleted;

        // SendAsync returning false means it finished at once and Completed will not be raised, so
        // the handler is called here.
        if (!socket.SendAsync(args)) Send_OnCompleted(socket, args);

        timeHeartbeat = 0f;
    }

    /// <summary>
    /// Shared by every NetSocket, so its contents hold only until the Fire call that received it
    /// returns.
    /// </summary>
    private static NetStream streamTemporary = new NetStream();

    public void Receive(NetStream stream)
    {
        stream.Seek(0);
        // With no whole message buffered, the stream is left at size 0.
        if (!HasMessage) { stream.Resize(0); return; }

        int expected = Expected;
        int available = Available;
        stream.Resize(expected);

        // The payload goes after Data's first 4 bytes, and the bytes left over move to the front
        // so the next prefix sits at index 0; for example, size 30 with prefix 10 copies 10 bytes,
        // shifts 16 and leaves size 16.
        Array.Copy(buffer, 4, stream.Data, 4, expected);
        if (expected < available) Array.Copy(buffer, 4 + expected, buffer, 0, available - expected);
        size -= expected + 4;
    }

    private void Awake()
    {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.NoDelay = true;
    }

    private void Update()
    {
        // Errors flagged by socket callbacks are handled here in Update, not in the callback
        // itself.
        if (errorOccured) { Disconnect(); errorOccured = false; }
        if (!socket.Connected) return;

        timeHeartbeat += Time.deltaTime;

        if (timeHeartbeat > 5f)
            Send(new NetStream());

        while (HasMessage)
        {
            // Interface must be assigned before any message arrives, since each one is passed to
            // its Fire.
            Receive(streamTemporary);

            int eventID;
            streamTemporary.Read(out eventID);

            Interface.Fire(eventID, this, streamTemporary);
        }

        // A negative prefix cannot be a length, so the connection is dropped.
        if (Expected < 0) { Disconnect(); return; }

        // Only one receive is outstanding at a time; Receive_OnCompleted clears the flag once data
        // arrives.
        if (!waitingForReceive) ReceiveInternal();
    }

    private void OnDestroy()
    {
        socket.Close(3000);
    }

    private void ReceiveInternal()
    {
        waitingForReceive = true;

        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
        // A full buffer doubles, for example from 1024 to 2048 bytes, so a message longer than the
        // buffer can still be gathered.
        if (size >= buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
        args.SetBuffer(buffer, size, buffer.Length - size);
        args.Completed += Receive_OnCompleted;

        if (!socket.ReceiveAsync(args)) Receive_OnCompleted(socket, args);
    }

    private void Connect_OnCompleted(object sender, SocketAsyncEventArgs args)
    {
        waitingForConnect = false;
    }

    private void Send_OnCompleted(object sender, SocketAsyncEventArgs args)
    {
        if (args.SocketError != SocketError.Success) { errorOccured = true; return; }
    }

    private void Receive_OnCompleted(object sender, SocketAsyncEventArgs args)
    {
        // On failure waitingForReceive stays true, so no new receive starts before Update runs
        // Disconnect.
        if (sender != socket) return;
        // Zero bytes received means the peer closed the connection.
        if (args.SocketError != SocketError.Success || args.BytesTransferred == 0) { errorOccured = true; return; }

        size += args.BytesTransferred;
        waitingForReceive = false;
    }

    /// <summary>
    /// ConnectCoroutine polls IsCompleted instead, so this callback has no work to do.
    /// </summary>
    private void GetHostAddresses_OnComplete(IAsyncResult ar)
    {
    }

    private IEnumerator ConnectCoroutine(string hostname, ushort port)
    {
        IAsyncResult ar = Dns.BeginGetHostAddresses(hostname, GetHostAddresses_OnComplete, null);
        while (!ar.IsCompleted) yield return null;

        IPAddress[] ipAddresses;

        try
        {
            ipAddresses = Dns.EndGetHostAddresses(ar);
        }
        catch
        {
            // A resolution error is treated the same as finding no address.
            ipAddresses = null;
        }

        if (ipAddresses == null || ipAddresses.Length <= 0)
        {
            OnConnectFail(this);
            yield break;
        }

        // Only the first resolved address is tried.
        EndPoint endPoint = new IPEndPoint(ipAddresses[0], port);

        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
        args.RemoteEndPoint = endPoint;
        args.Completed += Connect_OnCompleted;

        // Holding this flag stops Update from starting a receive once the socket connects; the
        // coroutine starts the first receive itself after OnConnectSuccess.
        waitingForReceive = true;
        waitingForConnect = true;
        if (!socket.ConnectAsync(args)) Connect_OnCompleted(socket, args);

        while (waitingForConnect) yield return null;

        if (socket.Connected)
        {
            OnConnectSuccess(this);
            ReceiveInternal();
        }
        else
        {
            OnConnectFail(this);
            // The failed socket is closed and replaced, so the next Connect starts on a new one.
            socket.Close(3000);
            Awake();
        }
    }
}
