// Test support: every test starts on a fresh player (no objects, scenes or preferences).
using UnityEngine.StandIn;

namespace Tests.Support
{
    public abstract class PlayerTest
    {
        protected PlayerTest()
        {
            Host.Reset();
            Host.EchoLog = false;
        }
    }
}
