/*
 * Sends log text to Unity's Debug.Log as a normal console message.
 */
namespace BeamNetworking
{
    public static class Logger
    {
        public static void Log(string log)
        {
            UnityEngine.Debug.Log(log);
        }
    }
}
