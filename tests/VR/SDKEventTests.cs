/*
 * Checks that loading the simulator setup raises the SDKEvents and SimulatorChecker events in a
 * set order: the setup first, then the left and right controllers, each generic event followed by
 * its simulator one. It also checks that the loaded setup gives the right controller's beam a
 * standard length of 1, a grab length of 0.25 and grab-to-tip on.
 */
using System.Collections.Generic;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class SDKEventTests : RigTest
    {
        [Fact]
        public void LoadedSetupAndControllerReadyReachTheEventScriptsAndSetTheSimulatorPointerLengths()
        {
            var events = new List<string>();
            var sdkEvents = manager.GetComponent<SDKEvents>();
            var checker = manager.GetComponent<SimulatorChecker>();
            sdkEvents.onSDKLoaded.AddListener(setup => events.Add("loaded " + setup.name));
            sdkEvents.onControllerReady.AddListener(reference => events.Add("ready " + reference.hand));
            checker.onSimulatorSDKLoaded.AddListener(setup => events.Add("simulator loaded"));
            checker.onSimulatorControllerReady.AddListener(reference => events.Add("simulator ready " + reference.scriptAlias.name));
            var beam = Alias.GetComponent<StraightPointerRenderer2>();

            // The listeners are attached before any frame runs, so none of the load events is
            // missed.
            Host.RunFrames(3);
            Assert.Equal(new[] { "loaded VRSimulator", "simulator loaded", "ready Left", "simulator ready LeftController", "ready Right", "simulator ready RightController" }, events);
            Assert.Equal(1f, beam.standardLength);
            Assert.Equal(0.25f, beam.grabLength);
            Assert.True(Alias.GetComponent<VRTK_Pointer>().grabToPointerTip);
        }
    }
}
