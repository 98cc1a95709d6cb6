/*
 * Plain holder for one app request: its ID, the sender's ID and name, and its data tag, which is
 * "askfor" for energy asks.
 */
using UnityEngine;

public class RequestData
{
    public string ID
    {
        get;
        set;
    }

    public string FromUserID
    {
        get;
        set;
    }

    public string FromName
    {
        get;
        set;
    }

    public string Data
    {
        get;
        set;
    }
}
