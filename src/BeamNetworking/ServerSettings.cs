/*
 * Unity asset that stores the core connection settings and a list of RPC names, both serializable
 * so the editor can edit them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BeamNetworking
{
	[System.Serializable]
	public class ServerSettings : ScriptableObject
	{
		[Tooltip("Core Beam Server/Cloud settings.")]
		public AppSettings AppSettings;

		[Tooltip("RPC name list.\nUsed as shortcut when sending calls.")]
		public List<string> RpcList = new List<string>();
	}
}
