using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps the server configuration, loading a cached copy from disk and falling back to the bundled
/// default file.
/// </summary>
public class DalrilinConfig : DalrilinSingleton<DalrilinConfig>
{
    public string     configurationName;
    public TextAsset defaultConfigFile;
    private string     path;
    private int        time;
    private bool       paused;
    
    private void Awake()
    {
        if (defaultConfigFile == null)
            throw new Exception("Missing local config file.");
        
        path = Application.persistentDataPath + "/config.bin";

        // A missing or corrupt cache is replaced by the default, so a later start reads that file.
        // The stored time is cleared with it, so the server sends its config again.
        if (!TryLoadAndParse())
        {
            Parse(defaultConfigFile.text);
            
            Save(defaultConfigFile.text);

            DalrilinConfigPrefs.TimeModified = 0;
        }
    }

    private void OnEnable()
    {
        UserREC.OnAuthenticateSuccess += UserREC_OnAuthenticateSuccess;
        UserREC.OnReplyConfig         += UserREC_OnReplyConfig;
    }

    private void OnDisable()
    {
        UserREC.OnAuthenticateSuccess -= UserREC_OnAuthenticateSuccess;
        UserREC.OnReplyConfig         -= UserREC_OnReplyConfig;
    }

    /// <summary>
    /// Coming back from pause asks the server again, since the config may have changed while the
    /// app was in the background.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (paused && !pause)
        {
            RequestConfig();
            
            paused = false;
        }
        else if (!paused && pause)
        {
            paused = true;
        }
    }

    private void UserREC_OnAuthenticateSuccess(NetSocket netSocket, uint userID, string displayname, AuthenticationType authenticationType)
    {
        RequestConfig();
    }

    private void UserREC_OnReplyConfig(NetSocket netSocket, string name, string text, int timeModified)
    {
        if (name != configurationName || !Parse(text))
            return;
        
        Save(text);
        
        // The time is saved only after a reply for this configuration that parses. The server
        // compares it in RequestConfig to decide whether to send newer text.
        DalrilinConfigPrefs.TimeModified = timeModified;

        Debug.Log("[DalrilinConfig]: Updated config (" + DateTimeExt.FromUnixTime(timeModified).ToString("yyyy-MM-dd HH:mm:ss") +  ").");
    }

    private void RequestConfig()
    {
        if (!DalrilinNet.IsAuthenticated)
            return;

        DalrilinNet.Socket.Send(UserREC.OnRequestConfig.Call(configurationName, DalrilinConfigPrefs.TimeModified));
    }

    /// <summary>
    /// The file holds two length-prefixed strings: the text, then its SHA-1. TryLoadAndParse reads
    /// them back in the same order.
    /// </summary>
    private void Save(string text)
    {
        using (FileStream stream = File.Open(path, FileMode.Create))
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(text);
                writer.Write(text.ToSHA1());
            }
        }
    }

    private bool TryLoadAndParse()
    {
        if (!File.Exists(path))
            return false;

        using (FileStream stream = File.Open(path, FileMode.Open))
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                string text, hash;
                try
                {
                    text = reader.ReadString();
                    hash = reader.ReadString();
                }
                catch (EndOfStreamException)
                {
                    return false;
                }

                // A hash mismatch means a truncated or altered file, and the default config is
                // used instead.
                if (text.ToSHA1() != hash)
                    return false;
                
                Parse(text);
            }
        }
        
        return true;
    }

    /// <summary>
    /// Each top-level key names a type in this assembly whose public static field "config" gets the
    /// deserialized value. Keys that match no type are ignored. Malformed JSON is logged and gives
    /// false.
    /// </summary>
    private bool Parse(string text)
    {
        try
        {
            JSON json = JSON.Parse(text);
            
            foreach (KeyValuePair<string, JSON> keyValue in json)
            {
                Type   type  = GetType().Assembly.GetType(keyValue.Key);
                
                if (type != null)
                {
                    FieldInfo field = type.GetField("config");
                    
                    JSONSerializer serializer = new JSONSerializer();
                    
                    object resultObject = serializer.Deserialize(keyValue.Value, field.FieldType);
                    
                    field.SetValue(null, resultObject);
                }
            }
        }
        catch(JSON.Exception exception)
        {
            Debug.LogError("[DalrilinConfig]: " + exception.Message + " at line " + exception.Line + ".");
            return false;
        }

        return true;
    }
}
