using System.Linq;
using Tests.Launcher;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class ToolTests : PlayerTest
    {
        const string Spawn = "click " + Menu + "Tools/", SpawnModel = "click " + Menu + "Models/List/Model(Clone)";

        static T Ask<T>(LauncherProgram program, string method, params object[] args)
        {
            return program.Copy.Call<T>(typeof(ToolTests).FullName + "." + method, args);
        }

        static Transform Part(string name, string path)
        {
            var mono = RelaySceneManager.instance.currentScene.sceneObjects.Single(o => o.Name == name).Mono;
            return path == "" ? mono.transform : mono.transform.Find(path) ?? GameObject.Find(path).transform;
        }

        /// <summary>Moves the scene object so that its part at path is in the right hand.</summary>
        static void IntoHand(string name, string path)
        {
            Part(name, "").position += VRTK_DeviceFinder.GetControllerRightHand(true).transform.position - Part(name, path).position;
        }

        /// <summary>Moves the model, by its transformable, so that the middle of its collider is at the part of the scene object.</summary>
        static void Cover(string model, string name, string path)
        {
            Part(model, "").parent.position += Part(name, path).position - Part(model, "").GetComponentInChildren<Collider>().bounds.center;
        }

        /// <summary>Lifts the model a metre, by its transformable, and tells how far the part of the scene object moved with it.</summary>
        static string Lift(string model, string name, string path)
        {
            var before = Part(name, path).position;
            Part(model, "").parent.position += Vector3.up;
            Host.RunFrames(2);
            return (Part(name, path).position - before).ToString();
        }

        static void Remove(string name)
        {
            Part(name, "").GetComponent<RelaySceneObjectMono>().Destroy();
        }

        static string Reading()
        {
            var tool = Object.FindObjectOfType<MeasurementTool>();
            return tool == null ? null : tool.lengthText.text + " " + tool.endpoints[0].attachedTo?.name;
        }

        /// <summary>The objects whose outline shows.</summary>
        static string Highlighted()
        {
            return string.Join(" ", Object.FindObjectsOfType<OutlineHighlighter>().Where(h => h.transform.Cast<Transform>()
                .Any(c => c.name.EndsWith("_HighlightModels") && c.gameObject.activeSelf)).Select(h => h.name).OrderBy(n => n));
        }

        static string Detector()
        {
            var detector = Object.FindObjectOfType<CollisionDetector>();
            return detector == null ? null : detector.Radius + " " + string.Join(" ", detector.attachedObjects.Select(a => a.name))
                + (detector.attachIndicator.activeSelf ? " indicated" : "");
        }

        /// <summary>Two programs in a session on a project with a model; alice spawns the model, then the tool.</summary>
        static Session ModelAnd(string tool)
        {
            var session = new Session();
            session.OpenProject("Bridge", "deck");
            session.Do(session.Alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Models", SpawnModel, "click Canvas/MenuButton", Spawn + tool);
            return session;
        }

        static void SaveAndReopen(Session session)
        {
            session.Do(session.Alice, "key Escape", "click " + Pause + "SaveAs", "type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit",
                "click " + Pause + "NewScene", "key Escape", "click " + Pause + "OpenScene", "click Canvas/OpenScene/List/Scene(Clone)");
        }

        [Fact]
        public void TheMeasurementToolReadsTheLengthBetweenItsEndsOneOfWhichSticksToAModelAndIsSavedAndShared()
        {
            using var session = ModelAnd("MeasurementTool");
            var alice = session.Alice;
            Assert.Contains("MeasurementTool/Display/Length  text \"0.50 m\"", alice.Do("show"));

            Ask<object>(alice, nameof(IntoHand), "MeasurementTool", "Endpoint0");
            session.Do(alice, "show", "hold F", "hold D", "wait 0.1", "release D");
            string held = Ask<string>(alice, nameof(Reading));
            Assert.NotEqual("0.50 m ", held);
            Ask<object>(alice, nameof(Cover), "deck", "MeasurementTool", "Endpoint0");
            session.Do(alice, "show", "release F");
            Assert.Equal(held + "deck", Ask<string>(alice, nameof(Reading)));
            Assert.Equal(Vector3.up.ToString(), Ask<string>(alice, nameof(Lift), "deck", "MeasurementTool", "Endpoint0"));

            string lifted = Ask<string>(alice, nameof(Reading));
            SaveAndReopen(session);
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Reading)) == lifted));
            Assert.True(session.Until(() => Ask<string>(session.Bob, nameof(Reading)) == lifted));
        }

        [Fact]
        public void TheCollisionDetectorHighlightsWhatItOverlapsTakesItsRadiusAsAnExpressionSticksToAModelAndIsSavedAndShared()
        {
            using var session = ModelAnd("CollisionDetector");
            var alice = session.Alice;
            Ask<object>(alice, nameof(Cover), "deck", "CollisionDetector", "Sphere");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == "CollisionDetector deck"));
            Ask<string>(alice, nameof(Lift), "deck", "CollisionDetector", "");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == ""));
            session.Do(alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Models", SpawnModel);
            Ask<object>(alice, nameof(Cover), "deck 1", "CollisionDetector", "Sphere");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == "CollisionDetector deck 1"));
            Ask<object>(alice, nameof(Remove), "Transformable 1");
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Highlighted)) == ""));

            Assert.Contains("CollisionDetector/Radius/Input  input \"0.2\"", session.Do(alice, "type CollisionDetector/Radius/Input 0.1*2", "show"));
            Ask<object>(alice, nameof(IntoHand), "CollisionDetector", "");
            session.Do(alice, "show", "hold F");
            Ask<object>(alice, nameof(Cover), "deck", "CollisionDetector", "");
            session.Do(alice, "show", "release F");
            Assert.Equal("0.2 deck indicated", Ask<string>(alice, nameof(Detector)));
            Assert.Equal(Vector3.up.ToString(), Ask<string>(alice, nameof(Lift), "deck", "CollisionDetector", ""));

            SaveAndReopen(session);
            Assert.True(session.Until(() => Ask<string>(alice, nameof(Detector)) == "0.2 deck indicated"));
            Assert.True(session.Until(() => Ask<string>(session.Bob, nameof(Detector)) == "0.2 deck indicated"));
        }
    }
}
