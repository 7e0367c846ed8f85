/*
 * Shows a controller as a SteamVR render model: SetModel names the model its SteamVR_RenderModel
 * (a child, or one added here) shows, as a remote player's controller reports it.
 */
using UnityEngine;

public class SteamVRControllerRenderer : MonoBehaviour
{
    public virtual void SetModel(string renderModelName)
    {
        SteamVR_RenderModel renderModel = GetComponentInChildren<SteamVR_RenderModel>(true);
        if (renderModel == null)
        {
            renderModel = gameObject.AddComponent<SteamVR_RenderModel>();
        }
        renderModel.renderModelName = renderModelName;
    }
}
