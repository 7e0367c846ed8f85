/*
 * Where a VRTKUIItem is shown: on the overlay canvas, on the world-space canvas, or on either,
 * which means the overlay in the simulator and world space in VR.
 */
public enum VRTKUIItemLocation
{
    Overlay,
    WorldSpace,
    Either
}
