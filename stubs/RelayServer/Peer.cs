/*
 * Stands in for the relay server's side of one client connection: the socket, what the client
 * authenticated as, and the room, actor number and properties it has there. Frames are written
 * whole under a lock, since the read thread and other clients' operations both send.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace RelayServer
{
    internal sealed class Peer
    {
        private readonly Server server;
        private readonly TcpClient client;
        private readonly object sendLock = new object();

        public readonly NetworkStream Stream;
        public int LastReceive;
        public bool Authenticated;
        public string UserId;
        public GameRoom Room;
        public int ActorNr;
        public Hashtable Properties;

        public Peer(Server server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            this.Stream = client.GetStream();
            this.LastReceive = server.Now;
        }

        /// <summary>Writes time, length (command byte plus payload), command and payload.</summary>
        public void SendFrame(byte command, byte[] payload)
        {
            byte[] frame = new byte[9 + payload.Length];
            BitConverter.GetBytes(this.server.Now).CopyTo(frame, 0);
            BitConverter.GetBytes(payload.Length + 1).CopyTo(frame, 4);
            frame[8] = command;
            payload.CopyTo(frame, 9);
            lock (this.sendLock)
            {
                try
                {
                    this.Stream.Write(frame, 0, frame.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }

        public void Close()
        {
            this.client.Close();
        }
    }
}
