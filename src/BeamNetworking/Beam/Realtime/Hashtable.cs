using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking.Beam.Realtime
{
	/// <summary>
	/// Class for Name value pairs that are used for custom properties of players and rooms.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
	}
}
