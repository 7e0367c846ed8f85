/*
 * Shows or hides the waiting page by toggling its own object, and its exit button leaves the
 * session through the workspace manager.
 */
using BeamNetworking;
using UnityEngine;
using UnityEngine.UI;

public class WaitingPage : MonoBehaviour
{
    public bool IsOpen => gameObject.activeSelf;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnExitButtonPressed()
    {
        RelayWorkspaceUIManager.instance.LeaveSessionAsync();
    }
}
