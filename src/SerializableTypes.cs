/*
 * Serializable copies of Unity's Quaternion and Vector3 that hold doubles rounded to two decimals
 * when built, with methods that turn them back into Unity values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SerializableQuaternion
{
    public double x;
    public double y;
    public double z;
    public double w;

    public SerializableQuaternion(float xV, float yV, float zV, float wV)
    {
        AssignValues(xV, yV, zV, wV);
    }
    public SerializableQuaternion(Quaternion quat)
    {
        AssignValues(quat.x, quat.y, quat.z, quat.w);
    }
    //values are rounded to two decimals
    public void AssignValues(float xV, float yV, float zV, float wV)
    {
        int decimals = 2;
        // For example 0.7071 is stored as 0.71, so toQuaternion can return a quaternion that is
        // not exactly unit length.
        x = Math.Round((double)xV, decimals);
        y = Math.Round((double)yV, decimals);
        z = Math.Round((double)zV, decimals);
        w = Math.Round((double)wV, decimals);
    }
    public Quaternion toQuaternion()
    {
        return new Quaternion((float)x, (float)y, (float)z, (float)w);
    }
}
[System.Serializable]
public class SerializableVector3
{
    public double x;
    public double y;
    public double z;

    public SerializableVector3(float xV, float yV, float zV)
    {
        AssignValues(xV, yV, zV);
    }
    public SerializableVector3(Vector3 vec)
    {
        AssignValues(vec.x, vec.y, vec.z);
    }
    //values are rounded to two decimals
    private void AssignValues(float xV, float yV, float zV)
    {
        int decimals = 2;
        // For example 1.234 comes back as 1.23, so a round trip can shift each axis by up to
        // 0.005.
        x = Math.Round((double)xV, decimals);
        y = Math.Round((double)yV, decimals);
        z = Math.Round((double)zV, decimals);
    }
    public Vector3 toVector3()
    {
        return new Vector3((float)x, (float)y, (float)z);
    }
}
