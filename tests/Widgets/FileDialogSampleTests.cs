// The SFB sample buttons, each with its output, answered through the input device's `choose`.
using System.IO;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    /// <summary>
    /// Each test puts sample components on canvas buttons, queues the dialog's answer with the
    /// input device's choose command, clicks the sample and checks its output or the file it wrote.
    /// </summary>
    public class FileDialogSampleTests : PlayerTest
    {
        readonly Transform canvas;
        /// <summary>
        /// Sample files go in a samples folder under the persistent data path, created in the
        /// constructor before any test writes to it.
        /// </summary>
        readonly string folder = Path.Combine(Application.persistentDataPath, "samples");

        public FileDialogSampleTests()
        {
            W.EventSystem();
            canvas = W.Canvas("Canvas");
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The sample component goes on the button's object, so a click at Canvas/name reaches it.
        /// </summary>
        T Sample<T>(string name) where T : Component
        {
            return W.Button(canvas, name, name).gameObject.AddComponent<T>();
        }

        /// <summary>
        /// The choose command must come before the click so the dialog that the click opens gets
        /// this path; two frames then let the result land, and the path is returned for reading
        /// back.
        /// </summary>
        string Choose(string path, string button)
        {
            InputDevice.Execute("choose " + path);
            InputDevice.Execute("click Canvas/" + button);
            Host.RunFrames(2);
            return path;
        }

        [Fact]
        public void TheOpenSamplesShowTheChosenImageTextAndTexts()
        {
            var image = Sample<CanvasSampleOpenFileImage>("OpenImage");
            image.output = W.Add<RawImage>(canvas, "Picture");
            var text = Sample<CanvasSampleOpenFileText>("OpenText");
            text.output = W.Add<Text>(canvas, "Text");
            var texts = Sample<CanvasSampleOpenFileTextMultiple>("OpenTexts");
            texts.output = W.Add<Text>(canvas, "Texts");
            var blue = new Texture2D(2, 1);
            blue.SetPixels(new[] { Color.blue, Color.blue });
            File.WriteAllBytes(Path.Combine(folder, "blue.png"), blue.EncodeToPNG());
            File.WriteAllText(Path.Combine(folder, "a.txt"), "first ");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "second");
            Host.RunFrame();

            Choose(Path.Combine(folder, "blue.png"), "OpenImage");
            Choose(Path.Combine(folder, "a.txt"), "OpenText");
            // Several files are chosen in one string, their paths joined by a bar, and the sample
            // shows their texts run together.
            Choose(Path.Combine(folder, "a.txt") + "|" + Path.Combine(folder, "b.txt"), "OpenTexts");
            var picture = (Texture2D)image.output.texture;
            // The 2 by 1 blue image written above comes back with its size and colour.
            Assert.Equal((2, 1), (picture.width, picture.height));
            Assert.Equal(Color.blue, picture.GetPixel(1, 0));
            Assert.Contains("Canvas/Text  text \"first \"", InputDevice.Execute("show"));
            Assert.Contains("Canvas/Texts  text \"first second\"", InputDevice.Execute("show"));
        }

        [Fact]
        public void TheSaveSamplesWriteTheRedImageAndTheSampleTextWhereTheDialogSays()
        {
            Sample<CanvasSampleSaveFileImage>("SaveImage");
            Sample<CanvasSampleSaveFileText>("SaveText");
            Host.RunFrame();

            var png = Choose(Path.Combine(folder, "red.png"), "SaveImage");
            var txt = Choose(Path.Combine(folder, "note.txt"), "SaveText");
            InputDevice.Execute("click Canvas/SaveText");
            var saved = new Texture2D(2, 2);
            Assert.True(saved.LoadImage(File.ReadAllBytes(png)));
            // LoadImage resizes the 2 by 2 texture to the saved image, so the result is 100 by 100
            // and red.
            Assert.Equal((100, 100), (saved.width, saved.height));
            Assert.Equal(Color.red, saved.GetPixel(42, 57));
            Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(txt));
        }
    }
}
