using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class TransformHelpers
{
	public static void ResetLocal(this Transform transform, bool pos = true, bool rot = true, bool scl = true)
	{
		if(pos)
			transform.localPosition = Vector3.zero;
		if(rot)
			transform.localRotation = Quaternion.identity;
		if(scl)
			transform.localScale = Vector3.one;
	}

	public static void ResetGlobal(this Transform transform, bool pos = true, bool rot = true, bool scl = true)
	{
		if(pos)
			transform.position = Vector3.zero;
		if(rot)
			transform.rotation = Quaternion.identity;
		if(scl)
			SharedMethods.SetGlobalScale(transform, Vector3.one);
	}

	public static void CopyLocalTransform(this Transform copyTo, Transform copyMe, bool pos = true, bool rot = true, bool scl = true)
	{
		copyTo.parent = copyMe.parent;
		if(pos)
			copyTo.localPosition = copyMe.localPosition;
		if(rot)
			copyTo.localRotation = copyMe.localRotation;
		if(scl)
			copyTo.localScale = copyMe.localScale;
	}

	public static void CopyGlobalTransform(this Transform copyTo, Transform copyMe, bool pos = true, bool rot = true, bool scl = true)
	{
		if(pos)
			copyTo.position = copyMe.position;
		if(rot)
			copyTo.rotation = copyMe.rotation;
		if(scl)
			SharedMethods.SetGlobalScale(copyTo, copyMe.lossyScale);
	}

	public static Transform CreateEmptyTransformCopy(this Transform copyMe, string name = null)
	{
		if(string.IsNullOrWhiteSpace(name))
		{
			name = copyMe.name + "_COPY";
		}

		GameObject host = new GameObject(name);
		Transform t = host.transform;
		
		t.CopyLocalTransform(copyMe);

		return t;
	}

	// Adopt all of the biological's children, effectively allowing the adopting to replace the biological
	public static void Adopt(this Transform adopting, Transform biological)
	{
		while(biological.childCount > 0)
		{
			Transform child = biological.GetChild(0);
			if(child != null)
				child.parent = adopting;
		}
	}

	// Only moves the immediate parent of this transform
	public static void MoveOnlyParent(this Transform parent, Vector3? pos = null, Quaternion? rot = null, Vector3? scl = null)
	{
		// Make a temp empty object as a sibling of the parent to be able to move it without affecting children
		Transform temp = parent.CreateEmptyTransformCopy($"{parent.name} Temp");

		// Adopt the parent's children
		temp.Adopt(parent);

		// Reset the parent and apply transformations
		if(pos != null)
			parent.position = pos.Value;
		if(rot != null)
			parent.rotation = rot.Value;
		if(scl != null)
			SharedMethods.SetGlobalScale(parent, scl.Value);
		
		// Bring the children back into the parent
		parent.Adopt(temp);
		GameObject.Destroy(temp.gameObject);
	}

	public static Transform[] MinimumDistance(this List<Transform> tfs)
	{
		Transform[] result = new Transform[2];
		float minDist = float.PositiveInfinity;
		for(int i = 0; i < tfs.Count; i++)
		{
			for(int ii = 1; ii < tfs.Count - i; ii++)
			{
				float dist = Vector3.Distance(tfs[i].position, tfs[i + ii].position);
				if(dist < minDist)
				{
					minDist = dist;
					result[0] = tfs[i];
					result[1] = tfs[i + ii];
				}
			}
		}

		return result;
	}

	public static float MaximumDistance(this List<Transform> transforms)
	{
		return MaximumDistance(transforms, out _);
	}

	public static float MaximumDistance(this List<Transform> transforms, out int[] maxDistanceTransforms)
	{
		maxDistanceTransforms = new int[2];
		float maxDistance = 0;			// Start at 0 so the loop can run at all
		for(int i = 0; i < transforms.Count; i++)
		{
			for(int ii = 1; ii < transforms.Count - i; ii++)
			{
				float dist = Vector3.Distance(transforms[i].position, transforms[i + ii].position);
				if(dist > maxDistance)
				{
					maxDistance = dist;
					maxDistanceTransforms[0] = i;
					maxDistanceTransforms[1] = i + ii;
				}
			}
		}

		return maxDistance;
	}

	// Sums vectors in and normalizes it
	// Useful for averaging over many vector3 directions
	public static Vector3 SumDirection(this List<Transform> transforms, Vector3 direction)
	{
		Vector3 returnVec = Vector3.zero;

		// Sum up the local direction of each hand
		for(int i = 0; i < transforms.Count; i++)
		{
			returnVec += Vector3.Normalize(transforms[i].TransformDirection(direction));
		}

		// Average it around the circle
		// Get normalized instead of / length to add the magnitudes
		returnVec = Vector3.Normalize(returnVec);

		return returnVec;
	}

	// Can place an object between transforms
	public static Vector3 Midpoint(this List<Transform> transforms)
	{
		// Short circuit
		if(transforms == null || !transforms.Any() || transforms.Any(t => t == null))
			return Vector3.zero;
		if(transforms.Count == 1)
			return transforms[0].position;

		// y is the ceiling, and the midpoint is between them
		Vector3 min = transforms[0].position;
		Vector3 max = transforms[0].position;

		// Find min and max vectors that encapsulate all transforms
		for(int i = 0; i < transforms.Count; i++)
		{
			Vector3 current = transforms[i].position;
			
			if(current.x < min.x) min.x = current.x;
			if(current.x > max.x) max.x = current.x;
			if(current.y < min.y) min.y = current.y;
			if(current.y > max.y) max.y = current.y;
			if(current.z < min.z) min.z = current.z;
			if(current.z > max.z) max.z = current.z;
		}

		// Take the middle point
		return new Vector3(Mathf.Lerp(min.x, max.x, 0.5f),
						   max.y, 
						   Mathf.Lerp(min.z, max.z, 0.5f));
	}

	public static bool IsEqual(this Vector3 v1, Vector3 v2, float threshold = 0.0001f)
	{
		return Vector3.Distance(v1, v2) < threshold;
	}

	public static bool IsEqual(this Quaternion q1, Quaternion q2, float threshold = 0.0001f)
	{
		return Quaternion.Angle(q1, q2) < threshold;
	}
}
