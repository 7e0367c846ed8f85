/*
 * Runs two program copies, alice and bob, in one networked session. The test sends calls by name
 * into each copy: Here calls static methods of this class inside a copy, and Ask calls the base
 * class's helpers. An object is spawned at alice's hand and given its model at bob too. Key
 * presses are then typed into alice's copy, and the test polls bob until his view shows her hand's
 * selection, her move or her focus state.
 */
using BeamNetworking;
using Tests.VRNet;
using UnityEngine;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    /// <summary>Alice works a transformable object; bob's program shows her avatar's hand at it.</summary>
    public class NetworkTests : VRNetTest
    {
        /// <summary>
        /// Looks up a static method of this class by its full name inside the given copy and
        /// returns its result as T; the void methods are called with object as T.
        /// </summary>
        static T Here<T>(Tests.Launcher.LauncherProgram program, string method, params object[] args)
        {
            return program.Copy.Call<T>(typeof(NetworkTests).FullName + "." + method, args);
        }

        /// <summary>
        /// The network view id is the one handle both copies share for the object. Spawn adds the
        /// cube model only in alice's copy, so bob is given his own once the object exists there,
        /// and a few frames let it settle.
        /// </summary>
        int SpawnAtAlice()
        {
            var hand = Ask<float[]>(alice, nameof(HandPosition));
            int view = Here<int>(alice, nameof(Spawn), hand[0], hand[1], hand[2]);
            Until(() => Ask<bool>(bob, nameof(Exists), view), "the object at bob");
            Here<object>(bob, nameof(AddModel), view);
            Frames(3);
            return view;
        }

        [Fact]
        public void BobSeesAlicesHandSelectTheObjectInHerColourAndHerMoves()
        {
            int view = SpawnAtAlice();
            Type(alice, "key Mouse0");
            string selection = "Controller of alice " + Here<string>(alice, nameof(SelectedColour));
            Until(() => Here<string>(bob, nameof(Selection), view) == selection, "alice's avatar hand to select the object at bob");

            // Only the vertical change is awaited at bob. The hand first steps 0.4 m right to the
            // handle, then lifts 0.2 m while F holds it, so y must rise by just under 0.2 m.
            var before = Ask<float[]>(bob, nameof(Position), view);
            Here<object>(alice, nameof(Step), 0.4f, 0f, 0f);
            Frames(3);
            Type(alice, "hold F");
            Here<object>(alice, nameof(Step), 0f, 0.2f, 0f);
            Frames(3);
            Type(alice, "release F");
            Until(() => Ask<float[]>(bob, nameof(Position), view)[1] - before[1] > 0.19f, "the move at bob");
            Assert.True(Near(Ask<float[]>(alice, nameof(Position), view), Ask<float[]>(bob, nameof(Position), view)));
            Assert.Equal("", Problems());
        }

        /// <summary>With the left hand as the program has it (the simulator switches it off), each press focuses or unfocuses.</summary>
        [Fact]
        public void TheFocusButtonFocusesTheObjectForBothHandsAndUnfocusesItAtEachPressAndBobSeesAlicesHandAtIt()
        {
            int view = SpawnAtAlice();
            Type(alice, "key Mouse0", "key F1");
            // Mouse0 selects and F1 focuses, and focus counts only once both controllers report
            // it.
            Until(() => Here<bool>(alice, nameof(FocusedByBothHands), view), "the focus");
            Until(() => Here<string>(bob, nameof(Selection), view).StartsWith("Controller of alice"), "alice's avatar hand at the object at bob");

            // Each later F1 press toggles, unfocusing and then focusing again, and Done then
            // releases the selection.
            Type(alice, "key F1");
            Until(() => !Here<bool>(alice, nameof(Focused), view), "the unfocus");
            Type(alice, "key F1");
            Until(() => Here<bool>(alice, nameof(FocusedByBothHands), view), "the second focus");
            Type(alice, "click Menu/Done");
            Until(() => !Here<bool>(alice, nameof(Selected), view), "the release");
            Assert.Equal("", Problems());
        }

        // Run inside a copy.

        static int Spawn(float x, float y, float z)
        {
            // The view id returned is what bob's copy finds the object by.
            var spawned = BeamNetwork.Instantiate("RelayTransformableObject", new Vector3(x, y, z), Quaternion.identity);
            TransformTest.AddModel(spawned);
            return BeamView.Get(spawned).ViewID;
        }

        static void AddModel(int view) { TransformTest.AddModel(BeamView.Find(view).gameObject); }
        static void Step(float x, float y, float z) { TransformTest.Move(new Vector3(x, y, z)); }

        /// <summary>The hand that selects the object here and its player, with the object's tint: "Controller of alice RGBA(…)".</summary>
        static string Selection(int view)
        {
            var transformable = BeamView.Find(view).GetComponent<TransformableObject>();
            var hand = transformable.GetTransformingObject();
            // Empty when no hand holds the object; otherwise the hand's name, its owner's nickname
            // and the model's current colour.
            return hand == null ? "" : hand.name + " of " + NetworkUtilities.GetBeamView(hand).Owner.NickName + " "
                + ColorSetter.GetColor(transformable.transform.Find("Model").GetComponent<Renderer>());
        }

        /// <summary>This player's T-shirt colour at the transparency of a selection.</summary>
        static string SelectedColour()
        {
            // The custom property holds the colour as a float array, and Color.ToString gives the
            // RGBA text that Selection's output is compared with.
            var colour = SharedMethods.ToColor((float[])BeamNetwork.LocalPlayer.CustomProperties["tshirtColor"]);
            colour.a = 0.5f;
            return colour.ToString();
        }

        static bool Selected(int view) { return BeamView.Find(view).GetComponent<TransformableObject>().IsSelected(); }
        static bool Focused(int view) { return BeamView.Find(view).GetComponent<FocusableObject>().IsFocused(); }

        static bool FocusedByBothHands(int view)
        {
            var focusable = BeamView.Find(view).GetComponent<FocusableObject>();
            // Focus by just one controller returns false.
            return focusable.IsFocused(VRTK_DeviceFinder.GetControllerLeftHand()) && focusable.IsFocused(VRTK_DeviceFinder.GetControllerRightHand());
        }
    }
}
