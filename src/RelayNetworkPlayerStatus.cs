/*
 * Whether a player has the session's project loaded. It travels as an int in the player property
 * "playerStatus"; a player starts Innactive.
 */
public enum RelayNetworkPlayerStatus
{
    Innactive = 0,
    Active = 1
}
