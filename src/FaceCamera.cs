/*
 * Each frame turns the object toward the main camera, if one exists.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    protected Camera mainCamera;
    void Update()
    {
        mainCamera = Camera.main;
        if (mainCamera != null)
            transform.LookAt(mainCamera.transform);
    }
}
