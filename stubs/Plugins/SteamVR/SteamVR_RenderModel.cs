// Stand-in for SteamVR's SteamVR_RenderModel (plug-in stand-ins, see README.md): the render model a
// tracked device is shown as, by name. Nothing is drawn; the name is kept.
using UnityEngine;

public class SteamVR_RenderModel : MonoBehaviour
{
    public string renderModelName;
}
