/*
 * Pressing Space sends a string call named OnRPC to all targets through the BeamView on the same
 * object, and the OnRPC overloads log each call they receive.
 */
using UnityEngine;
using BeamNetworking;

namespace BeamNetworking
{
	public class RPCTester : MonoBehaviour {

		void Update () {
			if(Input.GetKeyDown(KeyCode.Space))
				SendRPC();
		}

		public void SendRPC()
		{
			BeamView bv = GetComponent<BeamView>();
			string message = "Your Mom";
			bv.RPC("OnRPC", RpcTarget.All, message);
		}

		[BeamRPC]
		void OnRPC(bool b, object[] objs) {
			Debug.Log("OnRPC");
		}

		[BeamRPC]
		void OnRPC(string message) {
			Debug.Log("Message Received: " + message);
		}
	}

}
