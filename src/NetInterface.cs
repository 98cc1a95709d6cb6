/*
 * Routes an incoming message by integer event id to its registered invoker; an id with no entry is
 * dropped silently.
 */
using System.Collections.Generic;

public class NetInterface
{
    internal Dictionary<int, Callback<NetSocket, NetStream>> invokers = new Dictionary<int, Callback<NetSocket, NetStream>>();

    public void Fire(int eventID, NetSocket socket, NetStream stream)
    {
        if (!invokers.ContainsKey(eventID)) return;
        invokers[eventID](socket, stream);
    }
}
