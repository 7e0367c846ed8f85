/// <summary>
/// Named scene index constants: LAUNCHER is 0 and WORKSPACE is 1.
/// </summary>
public class RelaySceneIndex
{
    public const int LAUNCHER = 0;
    public const int WORKSPACE = 1;
}
