// Test support for the networking tests: components that live inside a program copy. NetLog
// writes every network callback it gets into a static log (one per copy), which the tests read
// through ProgramCopy.Call; NetProbe carries the RPC methods of the test prefabs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BeamNetworking;
using UnityEngine;

namespace Tests.Networking
{
    public class NetLog : MonoBehaviourBeamCallbacks, IOnEventCallback
    {
        /// <summary>
        /// Static, so every NetLog in one copy shares one log. Each copy loads this assembly for
        /// itself and so has its own list. Nothing here clears it.
        /// </summary>
        public static readonly List<string> Entries = new List<string>();

        public static void Add(string entry)
        {
            Entries.Add(entry);
        }

        /// <summary>
        /// A Hashtable becomes its "key=value" pairs sorted and comma-joined, so the order is
        /// stable; for example, {n=2} gives "n=2". An int[] is comma-joined, and anything else uses
        /// string concatenation, so null gives "".
        /// </summary>
        static string Describe(object value)
        {
            if (value is Hashtable table)
            {
                return string.Join(",", table.Cast<DictionaryEntry>().Select(e => e.Key + "=" + e.Value).OrderBy(s => s));
            }
            return value is int[] ints ? string.Join(",", ints) : "" + value;
        }

        public override void OnConnectedToMaster() { Add("connected"); }
        public override void OnDisconnected(DisconnectCause cause) { Add("disconnected:" + cause); }
        public override void OnCreatedRoom() { Add("created"); }
        /// <summary>
        /// Logs the local actor number, which the tests use to check join order.
        /// </summary>
        public override void OnJoinedRoom() { Add("joined:" + BeamNetwork.LocalPlayer.ActorNumber); }
        public override void OnJoinRoomFailed(short returnCode, string message) { Add("join failed:" + message); }
        public override void OnLeftRoom() { Add("left"); }
        public override void OnPlayerEnteredRoom(Player newPlayer) { Add("entered:" + newPlayer.NickName); }
        public override void OnPlayerLeftRoom(Player otherPlayer) { Add("player left:" + otherPlayer.NickName); }
        public override void OnMasterClientSwitched(Player newMasterClient) { Add("master:" + newMasterClient.NickName); }
        public override void OnRoomPropertiesUpdate(Hashtable changed) { Add("room props:" + Describe(changed)); }
        public override void OnPlayerPropertiesUpdate(Player player, Hashtable changed) { Add("player props:" + player.NickName + ":" + Describe(changed)); }

        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            // A room the list marks as removed gets " removed" after its name. An empty list logs
            // just "rooms:".
            Add("rooms:" + string.Join(",", roomList.Select(r => r.Name + (r.RemovedFromList ? " removed" : ""))));
        }

        public void OnEvent(EventData eventData)
        {
            // Only codes below 100 are logged; the tests raise codes 1 to 9.
            if (eventData.Code < 100)
            {
                Add("event " + eventData.Code + " from " + eventData.Sender + ":" + Describe(eventData.CustomData));
            }
        }
    }

    /// <summary>
    /// Both Say overloads carry BeamRPC, one private and one protected. A string argument is logged
    /// as "said:" and an int as "said number:".
    /// </summary>
    public class NetProbe : MonoBehaviour
    {
        [BeamRPC]
        void Say(string text)
        {
            NetLog.Add("said:" + text);
        }

        [BeamRPC]
        protected void Say(int number)
        {
            NetLog.Add("said number:" + number);
        }
    }
}
