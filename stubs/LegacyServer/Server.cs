/*
 * Stands in for the older networking layer's text-protocol server. A command is
 * "Code|senderID|payload~" and a batch is any number of commands followed by "`". The client is
 * lock-step: it writes one batch and waits for one reply batch, so every batch is answered, with
 * whatever was queued for that connection (answers, relays from other clients, disconnect
 * notices). The server hands out ids, keeps the host's scene info and the objects it created,
 * relays updates to the other clients and restores the created poses on ResetScene. All shared
 * state is changed under one lock. A connection silent for more than ten seconds is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace LegacyServer
{
    public sealed class Server
    {
        private const char Parameter = '|';
        private const char Command = '~';
        private const char EndOfMessage = '`';
        private const int SilenceTimeout = 10000;

        private readonly TcpListener listener;
        private readonly object sync = new object();
        private readonly List<Connection> connections = new List<Connection>();
        private readonly SortedDictionary<int, string> assemblies = new SortedDictionary<int, string>();
        private readonly SortedDictionary<int, string> drones = new SortedDictionary<int, string>();
        private Connection host;
        private string sceneInfo;
        private int lastId;

        public int Port { get; }

        private Server(int port)
        {
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            new Thread(this.AcceptLoop) { IsBackground = true, Name = "LegacyServer accept" }.Start();
        }

        /// <summary>Starts serving on loopback; port 0 picks a free port, which Port then gives.</summary>
        public static Server Start(int port)
        {
            return new Server(port);
        }

        public void Stop()
        {
            this.listener.Stop();
            lock (this.sync)
            {
                foreach (Connection connection in this.connections.ToArray())
                {
                    connection.Close();
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = this.listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection connection = new Connection(client);
                lock (this.sync)
                {
                    this.connections.Add(connection);
                }
                new Thread(() => this.ReadLoop(connection)) { IsBackground = true, Name = "LegacyServer connection" }.Start();
            }
        }

        /// <summary>
        /// Collects text until a batch is complete, handles it and writes the reply, until the
        /// client closes, fails or stays silent too long; then removes the connection.
        /// </summary>
        private void ReadLoop(Connection connection)
        {
            try
            {
                connection.Stream.ReadTimeout = SilenceTimeout;
                byte[] buffer = new byte[4096];
                string received = "";
                int count;
                while ((count = connection.Stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    received += Encoding.ASCII.GetString(buffer, 0, count);
                    int end;
                    while ((end = received.IndexOf(EndOfMessage)) >= 0)
                    {
                        string batch = received.Substring(0, end);
                        received = received.Substring(end + 1);
                        string reply;
                        lock (this.sync)
                        {
                            foreach (string command in batch.Split(Command))
                            {
                                string[] fields = command.Split(Parameter);
                                if (fields.Length == 3)
                                {
                                    this.HandleCommand(connection, fields[0], command + Command, fields[2]);
                                }
                            }
                            reply = connection.Outbox.ToString() + EndOfMessage;
                            connection.Outbox.Clear();
                        }
                        byte[] data = Encoding.ASCII.GetBytes(reply);
                        connection.Stream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            lock (this.sync)
            {
                this.Remove(connection);
            }
            connection.Close();
        }

        private void HandleCommand(Connection connection, string code, string text, string payload)
        {
            switch (code)
            {
                case "RequestScene":
                    if (this.sceneInfo != null)
                    {
                        connection.Outbox.Append(Form("SceneInfo", this.sceneInfo));
                    }
                    break;
                case "RequestID":
                    connection.Id = ++this.lastId;
                    connection.Outbox.Append(Form("AssignID", connection.Id.ToString()));
                    break;
                case "RequestHost":
                    bool granted = this.host == null;
                    if (granted)
                    {
                        this.host = connection;
                        this.sceneInfo = payload;
                    }
                    connection.Outbox.Append(Form("AssignHost", granted ? "true" : "false"));
                    break;
                case "AvatarUpdate":
                case "AssemblyUpdate":
                case "DroneUpdate":
                case "ObjectUpdate":
                    this.QueueToOthers(connection, text);
                    break;
                case "AssemblyCreate":
                    Store(this.assemblies, payload);
                    break;
                case "DroneCreate":
                    Store(this.drones, payload);
                    break;
                case "ResetScene":
                    StringBuilder reset = new StringBuilder();
                    foreach (string assembly in this.assemblies.Values)
                    {
                        reset.Append(Form("AssemblyUpdate", assembly));
                    }
                    foreach (string drone in this.drones.Values)
                    {
                        reset.Append(Form("DroneUpdate", drone));
                    }
                    this.QueueToOthers(null, reset.ToString());
                    break;
            }
        }

        /// <summary>Tells the others that the connection left, and forgets the host's scene if it was the host.</summary>
        private void Remove(Connection connection)
        {
            this.connections.Remove(connection);
            if (connection.Id != 0)
            {
                this.QueueToOthers(connection, Form("PlayerDisconnect", connection.Id.ToString()));
            }
            if (connection == this.host)
            {
                this.host = null;
                this.sceneInfo = null;
                this.assemblies.Clear();
                this.drones.Clear();
                this.QueueToOthers(connection, Form("HostDisconnect", "x"));
            }
        }

        /// <summary>Queues text for every connection with an id except sender (null: for all of them).</summary>
        private void QueueToOthers(Connection sender, string text)
        {
            foreach (Connection connection in this.connections)
            {
                if (connection != sender && connection.Id != 0)
                {
                    connection.Outbox.Append(text);
                }
            }
        }

        /// <summary>Keeps a create payload under the object id in its "oID" field; others are ignored.</summary>
        private static void Store(SortedDictionary<int, string> store, string payload)
        {
            try
            {
                using (JsonDocument json = JsonDocument.Parse(payload))
                {
                    if (json.RootElement.ValueKind == JsonValueKind.Object && json.RootElement.TryGetProperty("oID", out JsonElement id) && id.TryGetInt32(out int oID))
                    {
                        store[oID] = payload;
                    }
                }
            }
            catch (JsonException)
            {
            }
        }

        private static string Form(string code, string payload)
        {
            return code + Parameter + "0" + Parameter + payload + Command;
        }
    }
}
