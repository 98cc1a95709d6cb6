/// <summary>
/// Sends and receives a network event with three typed arguments: Call returns a new stream holding
/// ID and then the arguments in order, and Trigger reads them back in the same order and passes
/// them, with the socket, to the handlers attached through + and removed through -.
/// </summary>
public class NetEvent<T0, T1, T2> : NetEventBase
{
    public NetEvent(string id)
        : base(id)
    {
    }

    private event Callback<NetSocket, T0, T1, T2> core;

    public NetStream Call(T0 arg0, T1 arg1, T2 arg2)
    {
        NetStream stream = new NetStream();
        stream.Write(ID);
        stream.Write(arg0);
        stream.Write(arg1);
        stream.Write(arg2);
        return stream;
    }

    public void Trigger(NetSocket socket, NetStream stream)
    {
        if (core == null) return;

        T0 arg0;
        stream.Read<T0>(out arg0);

        T1 arg1;
        stream.Read<T1>(out arg1);

        T2 arg2;
        stream.Read<T2>(out arg2);

        core(socket, arg0, arg1, arg2);
    }

    public static NetEvent<T0, T1, T2> operator +(NetEvent<T0, T1, T2> nev, Callback<NetSocket, T0, T1, T2> callback)
    {
        nev.core += callback;
        return nev;
    }

    public static NetEvent<T0, T1, T2> operator -(NetEvent<T0, T1, T2> nev, Callback<NetSocket, T0, T1, T2> callback)
    {
        nev.core -= callback;
        return nev;
    }
}
