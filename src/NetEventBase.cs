using System;
using System.Text;

/// <summary>
/// A network event, known on the wire by the four characters of its id packed into an int.
/// </summary>
public class NetEventBase
{
    public NetEventBase(string id)
    {
        ID = BitConverter.ToInt32(Encoding.ASCII.GetBytes(id), 0);
    }

    public int ID { get; private set; }
}
