// Stand-in for UnityEngine.Assertions (Unity engine stand-in, see README.md): a failed assertion
// logs an error, as Unity's do when they do not raise exceptions.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. " + message);
            }
        }
    }
}
