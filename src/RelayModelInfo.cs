/*
 * Holds per-model settings, a scale that defaults to 1, and stores them as a binary-serialized
 * file. Every Scale change rewrites the whole file. FromFile reads the file back and returns null
 * when it is missing or unreadable. The constructor writes a fresh default file straight away.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class RelayModelInfo
{
    [System.NonSerialized]
    private string path;
    private float scale = 1f;
    public float Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
            WriteToFile();
        }
    }

    public static RelayModelInfo FromFile(string path)
    {
        if(File.Exists(path))
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter { Binder = new BeamNetworking.AllowedTypesBinder() };
                using (FileStream fs = File.OpenRead(path))
                {
                    RelayModelInfo relayModelInfo = (RelayModelInfo)bf.Deserialize(fs);
                    // path is not serialized, so it has to be restored after loading or later
                    // writes would have no target file.
                    relayModelInfo.path = path;
                    return relayModelInfo;
                }
            }
            catch(Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return null;
    }

    public RelayModelInfo(string path)
    {
        this.path = path;
        WriteToFile();
    }

    public void WriteToFile()
    {
        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream fs = File.Create(path))
            {
                bf.Serialize(fs, this);
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError(e);
        }
    }
}
