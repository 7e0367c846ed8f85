/*
 * Runs one client connection over a TcpClient. Every command is framed as a header (send time,
 * length, command byte) plus payload, put in a queue, and written one per SendOutgoingCommands
 * call. Received bytes gather in a MemoryStream on the read-callback thread, where HandleData
 * splits off whole frames. It answers Ping and FetchTime at once and queues the rest, under a lock
 * since the two threads share the queue, for DispatchIncomingCommands, which the owner calls to
 * deserialize them and notify the listener.
 * After the server's Connect reply, the class fetches the server time and starts a background
 * ping; StopConnection resets the shared timing state and both queues.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using BeamNetworking;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BeamNetworking
{
	public class TCP
	{
		public BeamPeer peer;
		public IBeamPeerListener listener;
		public ConnectionStateValue connectionStateValue;

		public TcpClient socket;
		NetworkStream stream;

		public IProtocol protocol;
		// To be sent
		public Queue<byte[]> outgoingMessageQueue;

		// To be processed when may
		MemoryStream incoming;
		public Queue<byte[]> incomingMessageQueue;
		byte[] receiveBuffer;
		byte[] messageBuffer;
		public static int dataBufferSize = 4096;
		/// <summary>
		/// SendCommand writes the send time first, then the length, then the command byte. The
		/// length counts the command byte plus the payload, so a frame with no payload has length 1
		/// and is 9 bytes in all.
		/// </summary>
		static int headerLength = 9; // 4 length, 4 time, 1 cmd

		public SupportClass.IntegerMillisecondsDelegate localMsTimestampDelegate;

		/// <summary>
		/// The delegate must be set before Connect, because timestamps are read from the first step
		/// and invoking a null delegate throws.
		/// </summary>
		public int LocalTime{get{return localMsTimestampDelegate();}}

		public int serverTimeOffset; // negative value = server is behind local
		public int timeBase;
		public int timeLastSendOutgoing;
		/// <summary>
		/// Server time taken from the header of the latest received frame; zero means nothing has
		/// arrived since connecting or stopping.
		/// </summary>
		public int timestampOfLastReceive;
		public int timeLastPingSent;
		public int sendTimeOfLastReceivedPing;
		public int roundTripTime;



		/// <summary>
		/// True before the first ping, when both values are zero, and again after each echo;
		/// PingThread uses it so only one ping is ever in flight.
		/// </summary>
		public bool lastPingReceived{ get{ return timeLastPingSent == sendTimeOfLastReceivedPing; } }
		public string ServerAddress{ get; set; }


		public TCP (BeamPeer peer, IBeamPeerListener listener){
			this.peer = peer;
			this.listener = listener;
			protocol = new BFProtocol();
			outgoingMessageQueue = new Queue<byte[]> ();
			incomingMessageQueue = new Queue<byte[]> ();
		}

		/// <summary>
		/// Accepts only "host:port". It returns false when the state is not Disconnected or the
		/// split does not give exactly two parts, and int.Parse throws on a non-numeric port. True
		/// means only that the connect has begun; the outcome reaches the listener later.
		/// </summary>
		public bool Connect(string serverAddress){
			if(connectionStateValue != ConnectionStateValue.Disconnected){
				return false;
			}
			string[] parts = serverAddress.Split(new char[]{':'});
			if(parts.Length != 2){
				UnityEngine.Debug.LogError("Cannot connect - Given server address ("+serverAddress+") is invalid");
				return false;
			}
			ip = parts[0].Trim();
			port = int.Parse(parts[1]);

			ServerAddress = serverAddress;

			ConnectOrTimeout();
			return true;
		}

		public string ip = "127.0.0.1";
		public int port = 26950;
		public int timeoutMs = 7000;

		async void ConnectOrTimeout(){
			// timeBase starts the window that ShouldTimeout measures while nothing has been
			// received yet.
			timeBase = LocalTime;
			connectionStateValue = ConnectionStateValue.Connecting;
			
			socket = new TcpClient()
			{
				ReceiveBufferSize = dataBufferSize,
				SendBufferSize = dataBufferSize
			};
			Task connectTask = socket.ConnectAsync(ip, port);
			Task timeout = Task.Delay(timeoutMs);

			// If the delay finishes first, the failure is reported and StopConnection closes the
			// socket.
			var completedTask = await Task.WhenAny(connectTask, timeout);
			if(completedTask == connectTask){
				ConnectCallback(connectTask);
			}else{
				listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
				StopConnection();
			}
		}

		/// <summary>
		/// Receives the connect Task, which implements IAsyncResult; Connected is false if the
		/// connect attempt failed.
		/// </summary>
		void ConnectCallback(IAsyncResult _result){
			if(socket == null || !socket.Connected){
				listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
				StopConnection();
				return;
			}

			// Restarts the timeout window now that the socket is open.
			timeBase = LocalTime;

			stream = socket.GetStream();
			incoming = new MemoryStream();
			receiveBuffer = new byte[dataBufferSize];
			stream.BeginRead(receiveBuffer, 0, dataBufferSize, ReceiveCallback, null);

			// The server's Connect reply, dispatched later, is what moves the state to Connected.
			SendCommand (CommandCode.Connect, null);
		}

		public virtual bool SendOperation(byte operationCode, Dictionary<byte, object> operationParameters)
		{
			// The payload is the operation code byte followed by the serialized parameters, sent
			// as SendReliable.
			using (MemoryStream commandData = new MemoryStream()) {
				protocol.SerializeByte (commandData, operationCode);
				protocol.Serialize (commandData, operationParameters);
				return SendCommand (CommandCode.SendReliable, commandData);
			}
		}

		protected virtual bool SendCommand(byte commandCode, MemoryStream command, bool immediate = false)
		{
			using (MemoryStream result = new MemoryStream()) {
				           protocol.SerializeInt  (result, LocalTime);
				           // For example, a 10-byte payload gives length 11 and a 19-byte frame.
				           protocol.SerializeInt  (result, command == null ? 1 : (int) command.Length + 1);
				           protocol.SerializeByte (result, commandCode);
				if(command != null){
					command.Seek (0, SeekOrigin.Begin);
					command.WriteTo(result);
				}

				// Immediate sends skip the queue, so Ping, FetchTime and Disconnect are not
				// delayed behind queued messages. A queued send returns true even if the later
				// write fails.
				if(immediate){
					return SendCommand(result.ToArray());
				}else if(outgoingMessageQueue != null){
					outgoingMessageQueue.Enqueue(result.ToArray());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each call sends at most one queued frame, so the caller must call it repeatedly to drain
		/// the queue; the connection timeout is also detected here.
		/// </summary>
		public virtual bool SendOutgoingCommands()
		{
			bool result = false;
			if(connectionStateValue == ConnectionStateValue.Disconnected)
			{
				result = false;
			}else if(ShouldTimeout()){
				listener.OnStatusChanged(StatusCode.TimeoutDisconnect);
				StopConnection();
				result = false;
			}else if(outgoingMessageQueue != null && outgoingMessageQueue.Count > 0){
				byte[] buffer = outgoingMessageQueue.Dequeue();
				result = SendCommand(buffer);
			}
			return result;
		}

		protected virtual bool ShouldTimeout()
		{
			bool result = false;
			if(connectionStateValue != ConnectionStateValue.Disconnected)
			{
				int elapsed;
				// Example: with timeoutMs 7000, no frame received and 7001 ms since timeBase, the
				// connection times out. Once a frame has arrived, the estimated server time (local
				// plus offset) is compared with the server time of that frame instead.
				if(this.timestampOfLastReceive == 0)
					elapsed = this.LocalTime - this.timeBase;
				else
					elapsed = this.LocalTime + this.serverTimeOffset - this.timestampOfLastReceive;
				if(elapsed > this.timeoutMs)
				{
					result = true;
				}
			}
			return result;
		}

		protected virtual bool IsConnected()
		{
			if(this.socket == null)
			{
				UnityEngine.Debug.LogError("socket == null");
				return false;
			}
			if(!socket.Connected){
				UnityEngine.Debug.LogError("socket not connected");
				return false;
			}
			if(this.stream == null)
			{
				UnityEngine.Debug.LogError("stream == null");
				return false;
			}
			return true;
		}

		protected virtual bool SendCommand(byte[] command)
		{
			bool result = false;
			if(connectionStateValue != ConnectionStateValue.Disconnected){
				if(IsConnected())
				{
					try
					{
						// Exceptions thrown when the write starts are logged and give false, but
						// the connection is kept.
						this.stream.BeginWrite(command, 0, command.Length, null, null);
						this.timeLastSendOutgoing = this.LocalTime;
						result = true;
					}
					catch(Exception error)
					{
						UnityEngine.Debug.LogError(string.Format( "Error sending data to server via TCP: \n{0}", error));
					}
				}else{
					// A missing socket or stream ends the connection.
					StopConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Runs on a thread-pool thread, so the incoming stream and the queues are shared with the
		/// thread that dispatches.
		/// </summary>
		void ReceiveCallback(IAsyncResult _result){
			if(connectionStateValue == ConnectionStateValue.Disconnected){
				return;
			}

			try{
				int length = stream.EndRead(_result);
				// A read of zero bytes means the remote side closed the connection.
				if(length <= 0){
					Disconnect();
					return;
				}

				// Appends to the end so a partial frame from an earlier read is completed by this
				// one.
				incoming.Seek (0L, SeekOrigin.End);
				incoming.Write (receiveBuffer, 0, length);

				bool dataReceived = HandleData();

				if(dataReceived)
					incoming.SetLength (0);

				// Starts the next read. Any exception, including a bad length from HandleData,
				// reports ExceptionOnReceive and stops the connection.
				stream.BeginRead(receiveBuffer, 0, dataBufferSize, ReceiveCallback, null);
			}catch(Exception)
			{
				listener.OnStatusChanged(StatusCode.ExceptionOnReceive);
				StopConnection();
			}
		}

		bool HandleData(){
			// Parsing always starts at the beginning, which is the first unhandled frame because
			// Compact has already dropped the consumed ones.
			incoming.Seek(0L, SeekOrigin.Begin);
			while(true) {
				if(incoming.Length < TCP.headerLength)
					return false;

				int timestamp = protocol.DeserializeInt (incoming);
				// Until the FetchTime reply gives the offset, the first frame's time stands for the
				// server's clock, so a server whose clock runs behind does not seem silent.
				if(timestampOfLastReceive == 0)
					serverTimeOffset = timestamp - LocalTime;
				timestampOfLastReceive = timestamp;
				int length = protocol.DeserializeInt (incoming);
				if(length < 1)
					throw new InvalidDataException("Invalid command length: " + length);
				// The remaining bytes include the command byte, so exactly length bytes must
				// follow the two ints; otherwise the bytes stay in place until more data arrives.
				if(length > (incoming.Length - incoming.Position))
					return false;

				byte commandCode = protocol.DeserializeByte (incoming);
				switch(commandCode) {
				case CommandCode.Connect:
				case CommandCode.Disconnect:
				case CommandCode.SendReliable:
					// Steps back so the queued message begins with its command byte, which
					// DeserializeMessageAndCallback switches on.
					incoming.Seek(-1L, SeekOrigin.Current);
					byte[] message = new byte[length];
					incoming.Read (message, 0, length);
					lock (incomingMessageQueue) incomingMessageQueue.Enqueue (message);
					break;
				case CommandCode.Ping:
					// The echo carries the local time this client put into the ping; for example,
					// sent at 1000 and echoed at 1060 gives 60.
					int pingTimestamp = protocol.DeserializeInt (incoming);
					sendTimeOfLastReceivedPing = timeLastPingSent;
					roundTripTime = LocalTime - pingTimestamp;
					break;
				case CommandCode.FetchTime:
					int requestTime = protocol.DeserializeInt(incoming);
				// Server time is estimated as the reply's header time plus half the round trip.
				// For example, a request at 1000 and a reply at 1100 with header 5050 gives 5100,
				// so the offset is 4000.
				int serverTime = timestampOfLastReceive + (LocalTime - requestTime)/2;
					serverTimeOffset = serverTime - LocalTime;
					break;
				}
				// Copies only the unread bytes from the current position into a fresh stream.
				incoming = Compact (incoming);
			}
		}
		MemoryStream Compact (MemoryStream stream){
			MemoryStream newStream = new MemoryStream ();

			stream.CopyTo (newStream);
			newStream.Position = 0;

			return newStream;
		}

		/// <summary>
		/// Handles one message per call; true tells the caller that more may be waiting.
		/// </summary>
		public virtual bool DispatchIncomingCommands() {
			using (MemoryStream packet = new MemoryStream()) {
				lock (incomingMessageQueue) {
					if(incomingMessageQueue.Count == 0) {
						return false;
					}
					messageBuffer = incomingMessageQueue.Dequeue();
				}
				packet.Write (messageBuffer, 0, messageBuffer.Length);

				DeserializeMessageAndCallback(packet);
			}

			return true;
		}

		private void DeserializeMessageAndCallback(MemoryStream stream)
		{
			stream.Seek (0L, SeekOrigin.Begin);

			byte commandType = protocol.DeserializeByte(stream);
			switch(commandType) {
			default:
				return;
			case CommandCode.Connect:
				// This guard keeps a repeated Connect reply from firing the status again or
				// restarting the time sync and ping.
				if(connectionStateValue != ConnectionStateValue.Connected) {
					connectionStateValue = ConnectionStateValue.Connected;
					listener.OnStatusChanged(StatusCode.Connect);

					FetchServerTimestamp();
					StartPing();
				}
				break;
			case CommandCode.Disconnect:
				StopConnection();
				break;
			case CommandCode.SendReliable:
				byte eventCode = protocol.DeserializeByte(stream);
				// A first payload byte equal to SendReliable marks an event. Any other value is
				// rewound and read, byte included, as an operation response.
				if(IsEventCode(eventCode)) {
					listener.OnEvent(protocol.DeserializeEventData(stream));
				} else {
					stream.Seek(-1L, SeekOrigin.Current);
					listener.OnOperationResponse(protocol.DeserializeOperationResponse(stream));
				}
				break;
			}

		}

		private bool IsEventCode(byte code)
		{
			return (code == CommandCode.SendReliable);
		}

		/// <summary>
		/// Does not close the socket itself. The socket closes when the server's Disconnect is
		/// dispatched, on a receive error, or on timeout. If the stream is not ready yet, the check
		/// inside SendCommand stops the connection at once.
		/// </summary>
		public void Disconnect()
		{
			if(connectionStateValue == ConnectionStateValue.Connecting || connectionStateValue == ConnectionStateValue.Connected)
			{
				connectionStateValue = ConnectionStateValue.Disconnecting;
				this.SendCommand(CommandCode.Disconnect, null, true);
			}
		}

		public void StopConnection()
		{
			this.StopPing();
			if(socket != null)
			{
				socket.Close();
				socket = null;
			}
			incoming = null;
			stream = null;
			receiveBuffer = null;
			lock (this.incomingMessageQueue) this.incomingMessageQueue.Clear();
			this.outgoingMessageQueue.Clear();

			this.timeBase = 0;
			this.timeLastSendOutgoing = 0;
			this.timeLastPingSent = 0;
			this.sendTimeOfLastReceivedPing = 0;
			this.timestampOfLastReceive = 0;
			this.serverTimeOffset = 0;
			// The listener hears about the change only on the transition, so repeated calls notify
			// once.
			if(connectionStateValue != ConnectionStateValue.Disconnected)
			{
				connectionStateValue = ConnectionStateValue.Disconnected;
				this.listener.OnStatusChanged(StatusCode.Disconnect);
			}
		}

		/// <summary>
		/// byte.MaxValue means no background call is running; any other value is the id returned by
		/// StartBackgroundCalls.
		/// </summary>
		public byte pingThread = byte.MaxValue;
		public int timePingInterval = 1000;
		private void StartPing()
		{
			if(pingThread == byte.MaxValue) {
				pingThread = SupportClass.StartBackgroundCalls (PingThread, 50);
			}
		}

		private void StopPing()
		{
			if(pingThread < byte.MaxValue) {
				SupportClass.StopBackgroundCalls (pingThread);
				pingThread = byte.MaxValue;
			}
		}

		// called every 50 ms by SupportClass.StartBackgroundCalls
		public bool PingThread()
		{
			if(connectionStateValue == ConnectionStateValue.Connected) {
				// Example with interval 1000: after a ping at 5000, the next one goes out after
				// 6000, but only if the echo has returned; if an echo never arrives, no more pings
				// are sent.
				if(LocalTime - timeLastPingSent > timePingInterval && lastPingReceived) {
					Ping ();
				}
			}
			return true;
		}

		private void Ping()
		{
			using(MemoryStream result = new MemoryStream()) {
				           protocol.SerializeInt(result, LocalTime);
				// The timestamp is set before the write, because the echo can come back (on the
				// receive thread) before the write returns; a failed write puts it back, so the
				// ping is tried again on the next tick.
				int previousPingSent = timeLastPingSent;
				timeLastPingSent = LocalTime;
				if(!SendCommand (CommandCode.Ping, result, true)) {
					timeLastPingSent = previousPingSent;
				}
			}
		}

		public void FetchServerTimestamp()
		{
			using(MemoryStream result = new MemoryStream()) {
				protocol.SerializeInt(result, LocalTime);
				// The reply is handled in the FetchTime case of HandleData, which sets
				// serverTimeOffset.
				SendCommand(CommandCode.FetchTime, result, true);
			}
		}
	}
}
