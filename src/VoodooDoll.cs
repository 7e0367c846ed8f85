/*
 * Makes a human transform mirror the changes made to a doll transform. Connecting snapshots both
 * transforms; each frame while connected, the doll's change since then in position, rotation and
 * lossy scale is added to the human's snapshot, and disconnecting drops the snapshots.
 */
using UnityEngine;
using UnityEngine.Events;

public class VoodooDoll : MonoBehaviour
{
    public Transform doll, human;

    [SerializeField] bool connected;
    public bool Connected
    {
        get
        {
            return connected;
        }

        set
        {
            // Only a real change acts, so setting Connected to its current value raises no event.
            if (connected != value)
            {
                if (value)
                {
                    Connect();
                }

                else
                {
                    Disconnect();
                }
            }
        }
    }
    public UnityEvent onConnected, onDisconnected;

    //mutable save data
    TransformData idoll;
    TransformData ihuman;

    //mutable; can be combined with human to work out the difference for scaling
    TransformData delta;

    #region Connection Status

    protected virtual void Connect()
    {
        SaveInitial();

        connected = true;
        onConnected?.Invoke();
    }
    protected virtual void Disconnect()
    {
        connected = false;
        idoll = null;
        ihuman = null;
        delta = null;

        onDisconnected?.Invoke();
    }
    #endregion

    #region Save Data

    protected virtual void SaveInitial()
    {
        idoll = new TransformData(doll, false);
        ihuman = new TransformData(human, false);

        delta = new TransformData();
    }

    #endregion

    #region Update
    protected virtual void Start()
    {
        // A doll saved as connected takes its snapshots before its first Update.
        if (connected)
        {
            Connect();
        }
    }
    protected virtual void Update()
    {
        if (connected)
        {
            CalculateDelta();
            ApplyDelta();
        }
    }
    protected virtual void CalculateDelta()
    {
        // Differences are unscaled: moving the doll 0.1 along x moves the human 0.1 along x, and
        // the human turns about its own position rather than the doll's.
        delta.position = doll.position - idoll.position;
        delta.rotation = doll.rotation * Quaternion.Inverse(idoll.rotation);
        delta.scale = doll.lossyScale - idoll.scale;
    }
    protected virtual void ApplyDelta()
    {
        human.position = ihuman.position + delta.position;
        human.rotation = delta.rotation * ihuman.rotation;

        // Scale is additive: a doll going from 1 to 1.5 takes a human at 2 to 2.5, not 3.
        human.SetGlobalScale(ihuman.scale + delta.scale);
    }
    #endregion
}
