/*
 * Drives the measurement tool, the collision detector and the drone in local and two-player
 * sessions, using keys, clicks and direct moves of scene transforms. Static helpers read or change
 * the scene and return strings. Ask runs them by name inside one chosen program, so each program
 * is checked against its own scene. A typical path spawns a model and a tool, moves a tool part
 * into the right hand, grabs it, moves the model onto it, releases, and checks the attachment, its
 * movement, saving and sharing. The mark field links Mark and Flown, so Mark must run first in the
 * same program.
 */
using System.Linq;
using BeamNetworking;
using Tests.Launcher;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRTK;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class ToolTests : PlayerTest
    {
        /// <summary>
        /// Spawn is the click prefix for a Tools tab button, completed with the tool's name;
        /// SpawnModel clicks the first row of the model list.
        /// </summary>
        const string Spawn = "click " + Menu + "Tools/", SpawnModel = "click " + Menu + "Models/List/Model(Clone)";

        /// <summary>Where the drone was when marked.</summary>
        static Transform mark;

        static T Ask<T>(LauncherProgram program, string method, params object[] args)
        {
            // Calls the named static method of this class inside the given program's copy and
            // returns its result, so the helpers below read that program's scene, not this one's.
            return program.Copy.Call<T>(typeof(ToolTests).FullName + "." + method, args);
        }

        static Transform Part(string name, string path)
        {
            // Single throws unless exactly one scene object has the name. An empty path gives the
            // object's root, and a path that is not found under the root is looked up across the
            // whole scene.
            var mono = RelaySceneManager.instance.currentScene.sceneObjects.Single(o => o.Name == name).Mono;
            return path == "" ? mono.transform : mono.transform.Find(path) ?? GameObject.Find(path).transform;
        }

        /// <summary>Moves the scene object so that its part at path is in the right hand.</summary>
        static void IntoHand(string name, string path)
        {
            // The root moves by the gap from the part to the hand, so the part lands in the hand
            // as long as it moves with the root: hand at (1, 1, 0) and part at (0, 1, 0) move the
            // root by (1, 0, 0).
            Part(name, "").position += VRTK_DeviceFinder.GetControllerRightHand(true).transform.position - Part(name, path).position;
        }

        /// <summary>Moves the model, by its transformable, so that the middle of its collider is at the part of the scene object.</summary>
        static void Cover(string model, string name, string path)
        {
            // The model is moved through its parent, its transformable, by the gap between its
            // collider's bounds centre and the part.
            Part(model, "").parent.position += Part(name, path).position - Part(model, "").GetComponentInChildren<Collider>().bounds.center;
        }

        /// <summary>Lifts the model a metre, by its transformable, and tells how far the part of the scene object moved with it.</summary>
        static string Lift(string model, string name, string path)
        {
            var before = Part(name, path).position;
            // The model is lifted through its transformable, and two frames are run so that
            // anything attached to it can follow.
            Part(model, "").parent.position += Vector3.up;
            Host.RunFrames(2);
            // The result is compared with Vector3.up.ToString() when the part should have risen
            // the full metre with the model.
            return (Part(name, path).position - before).ToString();
        }

        static void Remove(string name)
        {
            Part(name, "").GetComponent<RelaySceneObjectMono>().Destroy();
        }

        static string Reading()
        {
            var tool = Object.FindObjectOfType<MeasurementTool>();
            // Null when no tool exists; otherwise the length text, a space, and the name of what
            // the first endpoint is attached to, so an unattached tool reads "0.50 m " with a
            // trailing space.
            return tool == null ? null : tool.lengthText.text + " " + tool.endpoints[0].attachedTo?.name;
        }

        /// <summary>The objects whose outline shows.</summary>
        static string Highlighted()
        {
            // A highlighter counts when one of its direct children ends in "_HighlightModels" and
            // is active. Names are sorted so the string does not depend on the order in which
            // objects are found.
            return string.Join(" ", Object.FindObjectsOfType<OutlineHighlighter>().Where(h => h.transform.Cast<Transform>()
                .Any(c => c.name.EndsWith("_HighlightModels") && c.gameObject.activeSelf)).Select(h => h.name).OrderBy(n => n));
        }

        static string Detector()
        {
            var detector = Object.FindObjectOfType<CollisionDetector>();
            // Null when no detector exists; otherwise radius, attached names and " indicated"
            // while the attach indicator is active, for example "0.2 deck indicated".
            return detector == null ? null : detector.Radius + " " + string.Join(" ", detector.attachedObjects.Select(a => a.name))
                + (detector.attachIndicator.activeSelf ? " indicated" : "");
        }

        /// <summary>The names of the objects the collision detectors and the measurement tools' ends are attached to.</summary>
        static string Attachments()
        {
            // Detectors' attachments come first, then the measurement endpoints', joined by
            // spaces; an empty string means nothing is attached.
            return string.Join(" ", Object.FindObjectsOfType<CollisionDetector>().SelectMany(d => d.attachedObjects)
                .Concat(Object.FindObjectsOfType<MeasurementToolEndpoint>().SelectMany(e => e.attachedObjects)).Select(a => a.name));
        }

        static void Mark()
        {
            var drone = Object.FindObjectOfType<RelayDrone>().transform;
            // A new GameObject fixed at the drone's pose keeps that pose as the frame Flown
            // measures from.
            mark = new GameObject("Mark").transform;
            mark.SetPositionAndRotation(drone.position, drone.rotation);
        }

        /// <summary>How far the drone flew since it was marked, along its marked axes, and how far it turned.</summary>
        static string Flown()
        {
            var drone = Object.FindObjectOfType<RelayDrone>().transform;
            // InverseTransformPoint gives the offset along the mark's own axes, and DeltaAngle
            // gives the signed change of yaw between -180 and 180 degrees, for example "(0.10,
            // 0.10, 0.25) 0.0".
            return mark.InverseTransformPoint(drone.position) + " " + Mathf.DeltaAngle(mark.eulerAngles.y, drone.eulerAngles.y).ToString("0.0");
        }

        /// <summary>Who flies the drone as this program sees it, and whether its indicator shows that player's colour.</summary>
        static string Pilot()
        {
            var network = Object.FindObjectOfType<NetworkRelayDrone>();
            // The drone's controller is looked up in the current room. The result is empty when
            // there is no drone or no matching player, and " in another colour" is added when the
            // indicator does not match the player's tshirtColor property.
            var player = network == null ? null : BeamNetwork.CurrentRoom.GetPlayer(network.controller);
            return player == null ? "" : player.NickName
                + (network.drone.onScreenControllingIndicator.color == ((float[])player.CustomProperties["tshirtColor"]).ToColor() ? "" : " in another colour");
        }

        /// <summary>The images of the drone lists and viewers, blank where they do not show the drone's camera, and whether the camera runs.</summary>
        static string Feeds()
        {
            var drone = Object.FindObjectOfType<RelayDrone>();
            var texture = drone == null ? null : drone.viewCamera.targetTexture;
            // Only raw images inside drone list rows or on drone viewers are listed, with " blank"
            // when their texture is not the drone camera's target; " live" is added while the
            // camera's object is active.
            return string.Join(" ", Object.FindObjectsOfType<RawImage>().Where(i => i.GetComponentInParent<DroneListItem>() != null || i.GetComponent<DroneViewer>() != null)
                .Select(i => i.name + (i.texture == texture ? "" : " blank")).OrderBy(n => n)) + (drone != null && drone.viewCamera.gameObject.activeSelf ? " live" : "");
        }

        static void Touchpad(GameObject controller, Vector2 axis)
        {
            var events = controller.GetComponent<VRTK_ControllerEvents>();
            // A zero axis sends a touch end instead of an axis change, which is how the stick is
            // released.
            if (axis == Vector2.zero)
            {
                events.OnTouchpadTouchEnd(new ControllerInteractionEventArgs());
            }
            else
            {
                events.OnTouchpadAxisChanged(new ControllerInteractionEventArgs { touchpadAxis = axis });
            }
        }

        /// <summary>Two programs in a session on a project with a model; alice spawns the model, then the tool.</summary>
        static Session ModelAnd(string tool)
        {
            // The caller owns the returned session and disposes it.
            var session = new Session();
            session.OpenProject("Bridge", "deck");
            session.Do(session.Alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Models", SpawnModel, "click Canvas/MenuButton", Spawn + tool);
            return session;
        }

        static void SaveAndReopen(Session session)
        {
            // Saves as Layout, clears with New Scene and reopens from the list, so everything
            // checked afterwards comes from the saved file.
            session.Do(session.Alice, "key Escape", "click " + Pause + "SaveAs", "type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit",
                "click " + Pause + "NewScene", "key Escape", "click " + Pause + "OpenScene", "click Canvas/OpenScene/List/Scene(Clone)");
        }

        [Fact]
        public void TheMeasurementToolReadsTheLengthBetweenItsEndsOneOfWhichSticksToAModelAndIsSavedAndShared()
        {
            using var session = ModelAnd("MeasurementTool");
            var alice = session.Alice;
            // A freshly spawned tool measures 0.50 m.
            Assert.Contains("MeasurementTool/Display/Length  text \"0.50 m\"", alice.Do("show"));

            Ask<object>(alice, nameof(IntoHand), "MeasurementTool", "Endpoint0");
            // F grabs the endpoint in the hand and D moves it until the reading changes; after D
            // is released the length holds still.
            session.Do(alice, "show", "hold F", "hold D");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Reading)) != "0.50 m "));
            session.Do(alice, "release D");
            string held = Ask<string>(alice, nameof(Reading));
            Ask<object>(alice, nameof(Cover), "deck", "MeasurementTool", "Endpoint0");
            session.Do(alice, "show", "release F");
            // The unattached reading ends with a space, so adding "deck" gives the reading once
            // the endpoint sticks to the model.
            Assert.Equal(held + "deck", Ask<string>(alice, nameof(Reading)));
            // The endpoint rises exactly a metre with the deck, so it follows the model it is
            // attached to.
            Assert.Equal(Vector3.up.ToString(), Ask<string>(alice, nameof(Lift), "deck", "MeasurementTool", "Endpoint0"));

            string lifted = Ask<string>(alice, nameof(Reading));
            SaveAndReopen(session);
            // After reopening, both programs must show the reading from before the save,
            // attachment included.
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Reading)) == lifted));
            Assert.True(session.Until(() => Ask<string>(session.Bob, nameof(Reading)) == lifted));
        }

        [Fact]
        public void TheCollisionDetectorHighlightsWhatItOverlapsTakesItsRadiusAsAnExpressionSticksToAModelAndIsSavedAndShared()
        {
            using var session = ModelAnd("CollisionDetector");
            var alice = session.Alice;
            // Covering the sphere with the deck outlines both objects, and lifting the deck clears
            // the outline.
            Ask<object>(alice, nameof(Cover), "deck", "CollisionDetector", "Sphere");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == "CollisionDetector deck"));
            Ask<string>(alice, nameof(Lift), "deck", "CollisionDetector", "");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == ""));
            session.Do(alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Models", SpawnModel);
            // The second copy of the model is named deck 1, under Transformable 1; removing that
            // transformable must clear its outline too.
            Ask<object>(alice, nameof(Cover), "deck 1", "CollisionDetector", "Sphere");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == "CollisionDetector deck 1"));
            Ask<object>(alice, nameof(Remove), "Transformable 1");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == ""));

            // The radius accepts an expression: 0.1*2 is shown as 0.2.
            Assert.Contains("CollisionDetector/Radius/Input  input \"0.2\"", session.Do(alice, "type CollisionDetector/Radius/Input 0.1*2", "show"));
            Ask<object>(alice, nameof(IntoHand), "CollisionDetector", "");
            session.Do(alice, "show", "hold F");
            Ask<object>(alice, nameof(Cover), "deck", "CollisionDetector", "");
            session.Do(alice, "show", "release F");
            // The detector reports its radius, the deck it sticks to and its active attach
            // indicator.
            Assert.Equal("0.2 deck indicated", Ask<string>(alice, nameof(Detector)));
            Assert.Equal(Vector3.up.ToString(), Ask<string>(alice, nameof(Lift), "deck", "CollisionDetector", ""));

            SaveAndReopen(session);
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Detector)) == "0.2 deck indicated"));
            Assert.True(session.Until(() => Ask<string>(session.Bob, nameof(Detector)) == "0.2 deck indicated"));
        }

        /// <summary>A local session on a project with a model; the model is spawned, then the tool.</summary>
        static void LocalModelAnd(string tool)
        {
            // The local counterpart of ModelAnd; it waits for the project to load before spawning
            // the model and the tool.
            StartLocalSession();
            Do("choose " + WriteProject("Bridge", "deck"), "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Bridge: deck"));
            Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Models", SpawnModel, "click Canvas/MenuButton", Spawn + tool);
        }

        /// <summary>Attaches the part of the scene object to the model (held in the right hand, the model is moved onto it) and saves the scene.</summary>
        static void AttachAndSave(string name, string path)
        {
            IntoHand(name, path);
            Do("show", "hold F");
            Cover("deck", name, path);
            // Saved as Layout and the pause page closed, so the attachment starts out as saved.
            Do("show", "release F", "key Escape", "click " + Pause + "SaveAs", "type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit", "click " + Pause + "Close");
        }

        /// <summary>Grabs what the right hand holds, moves the model off it, lets go and puts the model back.</summary>
        static void PullOff()
        {
            // The model's transformable is moved a metre up while the part is grabbed, released
            // there, then put back; two frames let the detachment settle before the checks.
            var model = Part("deck", "").parent;
            var at = model.position;
            Do("hold F");
            model.position += Vector3.up;
            Do("show", "release F");
            model.position = at;
            Host.RunFrames(2);
        }

        [Fact]
        public void TheCollisionDetectorsOutlineTakesItsCollidingColourWhenItHighlightsAgain()
        {
            LocalModelAnd("CollisionDetector");
            var detector = Object.FindObjectOfType<CollisionDetector>();
            Cover("deck", "CollisionDetector", "Sphere");
            Assert.True(Host.RunUntil(() => Highlighted() == "CollisionDetector deck"));
            Lift("deck", "CollisionDetector", "");
            Assert.True(Host.RunUntil(() => Highlighted() == ""));

            // The colour is changed only after the first highlight, and the outline must use it
            // when the highlight comes back.
            detector.collidingColor = Color.blue;
            Cover("deck", "CollisionDetector", "Sphere");
            Assert.True(Host.RunUntil(() => Highlighted() == "CollisionDetector deck"));
            var outline = detector.GetComponentsInChildren<MeshRenderer>().Single(r => r.name.EndsWith("_HighlightModel"));
            Assert.Equal(Color.blue, outline.sharedMaterial.GetColor("_OutlineColor"));
        }

        [Theory]
        [InlineData("CollisionDetector", "")]
        [InlineData("MeasurementTool", "Endpoint0")]
        public void AModelPulledOffAToolMakesTheSceneUnsavedAndIsNoLongerAttachedWhenItOpensAgain(string tool, string path)
        {
            LocalModelAnd(tool);
            AttachAndSave(tool, path);
            // Kept so the wait below can tell the reopened scene from the one that was saved.
            var saved = RelaySceneManager.instance.currentScene;
            Assert.Equal("deck", Attachments());

            PullOff();
            Assert.Equal("", Attachments());
            // The newline straight after the Save label shows the button is enabled, so pulling
            // the model off marked the scene unsaved.
            Assert.Contains(Pause + "Save  button \"Save\"\n", Do("key Escape", "show"));
            Do("click " + Pause + "Save", "click " + Pause + "NewScene", "key Escape", "click " + Pause + "OpenScene", "click Canvas/OpenScene/List/Scene(Clone)");
            // After the save and reopen, the tool is back in the scene but no longer attached to
            // the deck.
            Assert.True(Host.RunUntil(() => RelaySceneManager.instance.currentScene != saved && SceneObjects().Contains(tool) && Attachments() == ""));
        }

        [Theory]
        [InlineData("CollisionDetector", "")]
        [InlineData("MeasurementTool", "Endpoint0")]
        public void TheSceneSavesOnceAModelAttachedToAToolIsDeleted(string tool, string path)
        {
            LocalModelAnd(tool);
            AttachAndSave(tool, path);
            // Removing the deck's transformable deletes the model the tool was attached to.
            Remove("Transformable");
            Assert.True(Host.RunUntil(() => !SceneObjects().Contains("deck")));

            Do("key Escape", "click " + Pause + "Save");
            // Saving with the attached model gone must not raise an exception.
            Assert.Equal("", Exceptions());
        }

        [Fact]
        public void ADroneFliesFromTheDesktopTheOtherPlayerSeesWhoFliesItAndItsListRowViewsAndDeletesItEverywhere()
        {
            using var session = new Session();
            session.OpenProject("Bridge");
            var (alice, bob) = (session.Alice, session.Bob);
            session.Do(alice, "click Canvas/MenuButton", Spawn + "Drone");
            Assert.Equal("alice", Ask<string>(alice, nameof(Pilot)));
            Assert.True(session.Until(() => Ask<string>(bob, nameof(Pilot)) == "alice"));
            // While Alice flies, Bob's Control button is disabled.
            Assert.Contains(Menu + "Drones/List/Drone(Clone)/Buttons/Control  button \"Control\" disabled", session.Do(bob, "click Canvas/MenuButton", "click " + Menu + "Tabs/Drones", "show"));

            Ask<object>(alice, nameof(Mark));
            // W, Shift with W, D and E are pressed in turn; Flown must then read (0.10, 0.10,
            // 0.25) with no turn.
            session.Do(alice, "hold W", "release W", "hold LeftShift", "hold W", "release W", "release LeftShift", "hold D", "release D", "hold E", "release E");
            Assert.Equal("(0.10, 0.10, 0.25) 0.0", Ask<string>(alice, nameof(Flown)));
            session.Do(alice, "hold A", "release A", "hold Q", "release Q", "hold S", "release S", "mouse 10 0");
            // The readings are totals since Mark: after A, Q, S and a mouse move of 10, the drone
            // is at (0.00, 0.00, 0.15) and turned 12.5 degrees.
            Assert.Equal("(0.00, 0.00, 0.15) 12.5", Ask<string>(alice, nameof(Flown)));
            // Escape gives up control, and Bob then sees no pilot.
            session.Do(alice, "key Escape");
            Assert.True(session.Until(() => Ask<string>(bob, nameof(Pilot)) == ""));

            // Bob's list row image, named Feed, shows the drone camera, and the camera runs.
            Assert.Equal("Feed live", Ask<string>(bob, nameof(Feeds)));
            session.Do(alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Drones", "click " + Menu + "Drones/List/Drone(Clone)/Buttons/View");
            Assert.Equal("DroneViewer live", Ask<string>(alice, nameof(Feeds)));
            // Viewing on Alice's side opens a DroneViewer on Bob's side as well, next to his list
            // feed.
            Assert.True(session.Until(() => Ask<string>(bob, nameof(Feeds)) == "DroneViewer Feed live"));
            session.Do(alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Drones", "click " + Menu + "Drones/List/Drone(Clone)/Buttons/Delete");
            // Deleting from Alice's list removes the drone in both programs, leaving no feeds at
            // all.
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Feeds)) == "" && Ask<string>(bob, nameof(Feeds)) == ""));
            Assert.Contains(Menu + "Drones/None  text \"No drones\"", bob.Do("show"));
        }

        [Fact]
        public void InVRTheControlCentreShowsTheDroneCameraAndItsJoysticksFlyTheDrone()
        {
            StartLocalSession();
            // Desktop switches to the VR setup, and spawning a drone there opens the control
            // centre with a Release button.
            Do("choose " + WriteProject("Harbour"), "click " + Select + "Open", "key Escape", "click " + Pause + "Desktop", "click " + Pause + "Close",
                "click Canvas/MenuButton", Spawn + "Drone");
            Assert.Contains("ControlCenter/Viewer/Release  button \"Release\"", Do("show"));
            Assert.Equal("Viewer live", Feeds());

            Mark();
            // The left stick pushed up and the right stick pushed right each run 20 frames, then
            // 20 more frames with both released; the total must be (0.00, 0.00, 0.05) and 9.0
            // degrees.
            Touchpad(VRTK_DeviceFinder.GetControllerLeftHand(), Vector2.up);
            Host.RunFrames(20);
            Touchpad(VRTK_DeviceFinder.GetControllerLeftHand(), Vector2.zero);
            Touchpad(VRTK_DeviceFinder.GetControllerRightHand(), Vector2.right);
            Host.RunFrames(20);
            Touchpad(VRTK_DeviceFinder.GetControllerRightHand(), Vector2.zero);
            Host.RunFrames(20);
            Assert.Equal("(0.00, 0.00, 0.05) 9.0", Flown());

            // Release closes the control centre and leaves the drone uncontrolled.
            Assert.DoesNotContain("ControlCenter", Do("click ControlCenter/Viewer/Release", "show"));
            Assert.False(Object.FindObjectOfType<RelayDrone>().controlling);
        }
    }
}
