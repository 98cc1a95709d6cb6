/// <summary>
/// Network events with zero, one or two typed arguments. Call builds a new NetStream holding the
/// event's ID, then each argument in order. Trigger reads those arguments back in the same order
/// and passes them, with the socket, to every subscribed handler. Trigger reads no ID, so the
/// stream's cursor must already be past it.
/// </summary>
public class NetEvent : NetEventBase
{
    public NetEvent(string id)
        : base(id)
    {
    }

    private event Callback<NetSocket> core;

    /// <summary>
    /// The result has a 4-byte payload: the ID written as an int.
    /// </summary>
    public NetStream Call()
    {
        NetStream stream = new NetStream();
        stream.Write(ID);
        return stream;
    }

    public void Trigger(NetSocket socket, NetStream stream)
    {
        // With no handler nothing is read, so the stream's cursor stays where it was.
        if (core == null) return;

        core(socket);
    }

    /// <summary>
    /// Returns the same instance, so ev += handler leaves ev pointing at the event that now holds
    /// the handler.
    /// </summary>
    public static NetEvent operator +(NetEvent nev, Callback<NetSocket> callback)
    {
        nev.core += callback;
        return nev;
    }

    public static NetEvent operator -(NetEvent nev, Callback<NetSocket> callback)
    {
        nev.core -= callback;
        return nev;
    }
}

public class NetEvent<T0> : NetEventBase
{
    public NetEvent(string id)
        : base(id)
    {
    }

    private event Callback<NetSocket, T0> core;

    public NetStream Call(T0 arg0)
    {
        NetStream stream = new NetStream();
        stream.Write(ID);
        stream.Write(arg0);
        return stream;
    }

    public void Trigger(NetSocket socket, NetStream stream)
    {
        if (core == null) return;

        T0 arg0;
        stream.Read<T0>(out arg0);

        core(socket, arg0);
    }

    public static NetEvent<T0> operator +(NetEvent<T0> nev, Callback<NetSocket, T0> callback)
    {
        nev.core += callback;
        return nev;
    }

    public static NetEvent<T0> operator -(NetEvent<T0> nev, Callback<NetSocket, T0> callback)
    {
        nev.core -= callback;
        return nev;
    }
}

public class NetEvent<T0, T1> : NetEventBase
{
    public NetEvent(string id)
        : base(id)
    {
    }

    private event Callback<NetSocket, T0, T1> core;

    public NetStream Call(T0 arg0, T1 arg1)
    {
        NetStream stream = new NetStream();
        stream.Write(ID);
        stream.Write(arg0);
        stream.Write(arg1);
        return stream;
    }

    public void Trigger(NetSocket socket, NetStream stream)
    {
        if (core == null) return;

        T0 arg0;
        // Read in the order Call wrote them: arg0's bytes come before arg1's.
        stream.Read<T0>(out arg0);

        T1 arg1;
        stream.Read<T1>(out arg1);

        core(socket, arg0, arg1);
    }

    public static NetEvent<T0, T1> operator +(NetEvent<T0, T1> nev, Callback<NetSocket, T0, T1> callback)
    {
        nev.core += callback;
        return nev;
    }

    public static NetEvent<T0, T1> operator -(NetEvent<T0, T1> nev, Callback<NetSocket, T0, T1> callback)
    {
        nev.core -= callback;
        return nev;
    }
}
