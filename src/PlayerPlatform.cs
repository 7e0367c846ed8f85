/*
 * The platforms a player can use the workspace on. Each value is the index of its SDK setup in the
 * scene's VRTK_SDKManager, which RelayWorkspaceUIManager.SetPlayerPlatform loads.
 */
public enum PlayerPlatform
{
    Desktop = 0,
    VR = 1
}
