/*
 * Serializable snapshot of a Unity transform, stored as float arrays so it can travel in a
 * Hashtable. The vector properties convert to and from the arrays, CopyFrom and ApplyTo move
 * values in local or world space, and Equals compares within small tolerances.
 */
using System.Collections;
using UnityEngine;
using BeamNetworking;

[System.Serializable]
public class STransform
{
    public float[] position;
    public float[] rotation;
    public float[] scale;

    /// <summary>
    /// Returns a new default instance on every access, so callers may change it without affecting
    /// anyone else.
    /// </summary>
    public static STransform zero
    {
        get
        {
            return new STransform();
        }
    }

    public Vector3 Position
    {
        get
        {
            return position.ToV3();
        }
        set
        {
            position = value.ToFA();
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return rotation.ToQ();
        }
        set
        {
            rotation = value.ToFA();
        }
    }

    public Vector3 Scale
    {
        get
        {
            return scale.ToV3();
        }
        set
        {
            scale = value.ToFA();
        }
    }

    public virtual Hashtable Data
    {
        get
        {
            return new Hashtable
            {
                { "position", position },
                { "rotation", rotation },
                { "scale", scale }
            };
        }

        set
        {
            // Missing keys yield null arrays, since a Hashtable returns null for an absent key.
            position = (float[])value["position"];
            rotation = (float[])value["rotation"];
            scale = (float[])value["scale"];
        }
    }

    /// <summary>
    /// Defaults to origin, identity rotation and unit scale, the pose that STransform.zero compares
    /// against.
    /// </summary>
    public STransform()
    {
        Position = Vector3.zero;
        Rotation = Quaternion.identity;
        Scale = Vector3.one;
    }

    public STransform(Transform transform, bool local = false)
    {
        CopyFrom(transform, local);
    }

    public STransform(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
    }

    public STransform(Hashtable data)
    {
        Data = data;
    }

    public void CopyFrom(Transform transform, bool local = false)
    {
        if(local)
        {
            Position = transform.localPosition;
            Rotation = transform.localRotation;
            Scale = transform.localScale;
        }
        else
        {
            Position = transform.position;
            Rotation = transform.rotation;
            // World mode records lossyScale, which is approximate under skewed parents, and
            // ApplyTo writes it back through SetGlobalScale because Unity has no settable world
            // scale.
            Scale = transform.lossyScale;
        }
    }

    public void ApplyTo(Transform transform, bool local = false)
    {
        if(local)
        {
            transform.localPosition = Position;
            transform.localRotation = Rotation;
            transform.localScale = Scale;
        }
        else
        {
            transform.position = Position;
            transform.rotation = Rotation;
            transform.SetGlobalScale(Scale);
        }
    }

    public bool Equals(Transform transform, bool local = false)
    {
        return Equals(new STransform(transform, local));
    }

    public override bool Equals(object obj)
    {
        if(obj is STransform t)
        {
            // A threshold of 9.9e-05 on the squared distance allows about 0.00995 units; positions
            // 0.005 apart give 2.5e-05 and compare equal.
            if((Position - t.Position).sqrMagnitude > 9.9e-05f) return false;
            // Rotations within one degree of each other compare equal.
            if(Quaternion.Angle(Rotation, t.Rotation) > 1f) return false;
            if((Scale - t.Scale).sqrMagnitude > 9.9e-05f) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Equals allows a tolerance, so transforms equal within it must hash alike.
        return 0;
    }

    public override string ToString()
    {
        // Prints the position, rotation and scale arrays on separate lines, with values separated
        // by commas.
        return string.Join(", ", position) + " \n " + string.Join(", ", rotation) + " \n " + string.Join(", ", scale);
    }
}
