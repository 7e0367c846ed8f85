// Stand-in for VRTK.SDK_SimSystem (VRTK stand-in, see README.md): the keyboard-and-mouse
// simulator's system SDK. A setup whose controller SDK is described with it reports the
// Simulator headset type.
namespace VRTK
{
    public class SDK_SimSystem
    {
    }
}
