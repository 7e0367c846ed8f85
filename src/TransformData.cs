/*
 * Holds a snapshot of position, rotation and scale that can be read from or written to a Unity
 * Transform in world or local space. Equality allows a tolerance instead of needing exact values,
 * which is why the hash is constant. The + and - operators let one snapshot be stored as a change
 * from another and then reapplied.
 */
using UnityEngine;

[System.Serializable]
public class TransformData
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    public TransformData() 
    {
        position = Vector3.zero;
        rotation = Quaternion.identity;
        scale = Vector3.one;
    }

    public TransformData(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    public TransformData(TransformData transformData)
    {
        this.position = transformData.position;
        this.rotation = transformData.rotation;
        this.scale = transformData.scale;
    }

    /// <summary>
    /// World capture uses lossyScale, which includes every parent's scale, while local capture uses
    /// localScale.
    /// </summary>
    public TransformData(Transform transform, bool local = false)
    {
        if (local) {
            position = transform.localPosition;
            rotation = transform.localRotation;
            scale = transform.localScale;
        } else {
            position = transform.position;
            rotation = transform.rotation;
            scale = transform.lossyScale;
        }
    }

    public void CopyFrom(Transform transform, bool local = false)
    {
        if (local) {
            position = transform.localPosition;
            rotation = transform.localRotation;
            scale = transform.localScale;
        }
        else {
            position = transform.position;
            rotation = transform.rotation;
            scale = transform.lossyScale;
        }
    }

    /// <summary>
    /// World scale is set through the SetGlobalScale extension because Unity's lossyScale is
    /// read-only.
    /// </summary>
    public void ApplyTo(Transform transform, bool local = false)
    {
        if (local) {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }
        else {
            transform.position = position;
            transform.rotation = rotation;
            transform.SetGlobalScale(scale);
        }
    }

    /// <summary>
    /// Snapshots the transform in the chosen space, then compares it using the tolerant Equals.
    /// </summary>
    public bool Equals(Transform transform, bool local = false)
    {
        TransformData other = new TransformData(transform, local);
        return Equals(other);
    }

    /// <summary>
    /// Casting to object keeps the null check from calling the overloaded == operator. A difference
    /// of 0.01 on one axis (squared 0.0001) makes positions or scales unequal, while 0.009 (squared
    /// 0.000081) still counts as equal. Rotations may differ by up to 1 degree.
    /// </summary>
    public bool Equals(TransformData other)
    {
        if ((object)other == null)
        {
            return false;
        }
        if ((position - other.position).sqrMagnitude > 0.000099f)
        {
            return false;
        }
        if (Quaternion.Angle(rotation, other.rotation) > 1)
        {
            return false;
        }
        if ((scale - other.scale).sqrMagnitude > 0.000099f)
        {
            return false;
        }
        return true;
    }

    public override bool Equals(object other)
    {
        if (other is TransformData tp)
        {
            return Equals(tp);
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Equals allows a tolerance, so data equal within it must hash alike.
        return 0;
    }

    public override string ToString()
    {
        // string.Join given a single value returns just that value's ToString, so position,
        // rotation and scale each print on their own line.
        return string.Join(", ", position) + " \n " + string.Join(", ", rotation) + " \n " + string.Join(", ", scale);
    }

    /// <summary>
    /// Positions and scales add component-wise. Rotation b * a applies a first and then b, so b
    /// acts as a world-space change on top of a.
    /// </summary>
    public static TransformData operator+ (TransformData a, TransformData b)
    {
        TransformData outTransform = new TransformData();
        outTransform.position = a.position + b.position;
        outTransform.rotation = b.rotation * a.rotation;
        outTransform.scale = a.scale + b.scale;
        return outTransform;
    }

    /// <summary>
    /// Subtracts positions and scales component-wise and takes a * Inverse(b) for the rotation.
    /// </summary>
    public static TransformData operator-(TransformData a, TransformData b)
    {
        TransformData outTransform = new TransformData();
        outTransform.position = a.position - b.position;
        outTransform.rotation = a.rotation * Quaternion.Inverse(b.rotation);
        outTransform.scale = a.scale - b.scale;
        return outTransform;
    }

    /// <summary>
    /// Two nulls count as equal and a single null as unequal. The object casts stop this operator
    /// from calling itself.
    /// </summary>
    public static bool operator ==(TransformData lhs, TransformData rhs)
    {
        if ((object)lhs == null)
        {
            return (object)rhs == null;
        }
        return lhs.Equals(rhs);
    }

    public static bool operator !=(TransformData lhs, TransformData rhs)
    {
        return !(lhs == rhs);
    }
}
