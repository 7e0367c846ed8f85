// Stand-in for VRTK.VRTK_ObjectCache (VRTK stand-in, see README.md): the VRTK objects that register
// themselves while enabled; here the destination markers.
using System.Collections.Generic;

namespace VRTK
{
    public static class VRTK_ObjectCache
    {
        public static List<VRTK_DestinationMarker> registeredDestinationMarkers = new List<VRTK_DestinationMarker>();
    }
}
