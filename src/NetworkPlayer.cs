/*
 * Shows a remote player's avatar, easing it toward the last received position and rotation and
 * showing the sent username. UpdateAvatar stores the new target and the time since the previous
 * update, and Update blends toward the target over that interval.
 */
using UnityEngine;
using TMPro;


public class NetworkPlayer : MonoBehaviour
{
    public int playerID = -1;

    float previousTime;
    float timeSlerp;
    public float currentTime;
    Vector3 targetPosition;
    Quaternion targetRotation;

    //The colors of each player ID.
    public Material[] playerMaterials;
    public MeshRenderer meshRenderer;
    public TextMeshProUGUI usernameText;


    #region Update Functions
    private void Awake()
    {
        previousTime = Time.time;
    }
    private void Start()
    {
    }
    private void Update()
    {
        timeSlerp += Time.deltaTime;
        // t rises from 0 to 1 over the gap between the last two updates, e.g. updates 0.1 s apart
        // give t = 0.5 after 0.05 s; lerping from the current position each frame moves faster
        // than linear but lands on the target at t = 1.
        float t = Mathf.Clamp(timeSlerp / (currentTime - previousTime), 0.0f, 1.0f);
        transform.position = Vector3.Lerp(transform.position, targetPosition, t);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, t);
    }
    #endregion

    #region Update Calls

    public int GetPlayerID()
    {
        return playerID;
    }
    public void SetPlayerID(int id)
    {
        playerID = id;
        meshRenderer.material.color = NetworkManager_OLD.instance.GetPlayerColor(id);
    }
    public void UpdateAvatar(AvatarUpdate newAva)
    {
        previousTime = currentTime;
        currentTime = Time.time;
        timeSlerp = 0.0f;
        targetPosition = newAva.pos.toVector3();
        targetRotation = newAva.rot.toQuaternion();
        usernameText.text = newAva.name;
    }
    #endregion
}
