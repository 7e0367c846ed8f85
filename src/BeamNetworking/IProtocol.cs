/*
 * The codec that TCP writes and reads frames with: single bytes and ints for the frame header,
 * and the serialized operation requests, operation responses and events that travel inside
 * SendReliable frames. BFProtocol and MyProtocol override every member.
 */
using System.Collections.Generic;
using System.IO;

namespace BeamNetworking
{
    public delegate byte[] SerializeStreamMethod(Stream outStream, object customObject);

    public delegate object DeserializeStreamMethod(Stream inStream, short length);

    public abstract class IProtocol
    {
        public abstract string ProtocolType { get; }

        public abstract byte[] VersionBytes { get; }

        public abstract byte DeserializeByte(Stream din);

        public abstract int DeserializeInt(Stream din);

        public abstract DisconnectMessage DeserializeDisconnectMessage(Stream stream);

        public abstract EventData DeserializeEventData(Stream din, EventData target = null);

        public abstract OperationRequest DeserializeOperationRequest(Stream stream);

        public abstract OperationResponse DeserializeOperationResponse(Stream stream);

        public abstract void Serialize(Stream dout, object serObject, bool setType = false);

        public abstract void SerializeByte(Stream dout, byte serObject, bool setType = false);

        public abstract void SerializeInt(Stream dout, int serObject, bool setType = false);

        public abstract void SerializeEventData(Stream stream, EventData serObject, bool setType = false);

        public abstract void SerializeOperationRequest(Stream stream, byte operationCode, Dictionary<byte, object> parameters, bool setType = false);

        public abstract void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false);
    }
}
