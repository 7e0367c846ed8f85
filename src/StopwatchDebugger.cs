/*
 * Logs numbered lap times for each stopwatch, restarting it after every log unless last is passed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class StopwatchDebugger
{
	/// <summary>
	/// Entries are never removed, only reset to zero.
	/// </summary>
	static Dictionary<Stopwatch, int> checks = new Dictionary<Stopwatch, int>();

	public static void Delta(this Stopwatch sw, bool last = false)
	{
		if(!checks.ContainsKey(sw))
			checks.Add(sw, 0);

		sw.Stop();
		Debug.Log(checks[sw] + " - " + sw.Elapsed.ToString());
		sw.Reset();
		if(!last)
		{
			checks[sw]++;
			sw.Start();
		}
		else
			checks[sw] = 0;
	}
}
