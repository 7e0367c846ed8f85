/*
 * Struct wrapping one MeshFilter; two copies compare equal when they hold the same filter.
 */
using UnityEngine;

public struct MeshFilterInfo
{
    public MeshFilter meshFilter;

    public MeshFilterInfo(MeshFilter meshFilter)
    {
        this.meshFilter = meshFilter;
    }
}
