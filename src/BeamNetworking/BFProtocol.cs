/*
 * Writes and reads the wire form of operation requests, operation responses, events and disconnect
 * messages. Single bytes and ints are written raw, and every other value goes through one shared
 * BinaryFormatter as its own graph. Each message is a fixed sequence of fields, so each
 * Deserialize method must read fields in exactly the order the matching Serialize method writes
 * them.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BeamNetworking
{
    public class BFProtocol : IProtocol
    {
        /// <summary>
        /// Shared by every formatter-based read and write below, so the binder set in the
        /// constructor applies to all of them.
        /// </summary>
        public BinaryFormatter bF;

        public override string ProtocolType { get => "MyProtocol"; }

        public override byte[] VersionBytes { get => new byte[1] { 0x00 }; }

        public BFProtocol()
        {
            // When deserializing, BinaryFormatter asks its Binder to map each type name in the
            // stream to a type.
            bF = new BinaryFormatter { Binder = new AllowedTypesBinder() };
        }

        public override byte DeserializeByte(Stream din)
        {
            // Reads one raw byte, the counterpart of SerializeByte.
            return (byte)din.ReadByte();
        }

        public override int DeserializeInt(Stream din)
        {
            byte[] bytes = new byte[4];
            din.Read(bytes, 0, 4);
            // BitConverter uses the machine's byte order, as SerializeInt does; on a little-endian
            // machine, 1 travels as 01 00 00 00.
            return BitConverter.ToInt32(bytes, 0);
        }

        public override DisconnectMessage DeserializeDisconnectMessage(Stream stream)
        {
            // Reads three separate formatter graphs in the order code, debug message, parameters.
            return new DisconnectMessage
            {
                Code = (short)bF.Deserialize(stream),
                DebugMessage = (string)bF.Deserialize(stream),
                Parameters = (System.Collections.Generic.Dictionary<byte, object>)bF.Deserialize(stream)
            };
        }

        public override EventData DeserializeEventData(Stream din, EventData target = null)
        {
            // Only the parameter dictionary travels, so the event's code and sender come back
            // through its keys.
            return new EventData()
            {
                Parameters = (System.Collections.Generic.Dictionary<byte, object>)bF.Deserialize(din)
            };
        }

        public override OperationRequest DeserializeOperationRequest(Stream stream)
        {
            // The operation code is a raw byte ahead of the formatter output, so it is read with
            // DeserializeByte rather than bF.
            return new OperationRequest
            {
                OperationCode = this.DeserializeByte(stream),
                Parameters = (System.Collections.Generic.Dictionary<byte, object>)bF.Deserialize(stream)
            };
        }

        public override OperationResponse DeserializeOperationResponse(Stream stream)
        {
            // Mirrors SerializeOperationResponse: a raw code byte, then return code, debug message
            // and parameters.
            return new OperationResponse
            {
                OperationCode = this.DeserializeByte(stream),
                ReturnCode = (short)bF.Deserialize(stream),
                DebugMessage = (string)bF.Deserialize(stream),
                Parameters = (System.Collections.Generic.Dictionary<byte, object>)bF.Deserialize(stream)
            };
        }

        public override void Serialize(Stream dout, object serObject, bool setType = false)
        {
            bF.Serialize(dout, serObject);
        }

        public override void SerializeByte(Stream dout, byte serObject, bool setType = false)
        {
            dout.WriteByte(serObject);
        }

        public override void SerializeInt(Stream dout, int serObject, bool setType = false)
        {
            byte[] bytes = BitConverter.GetBytes(serObject);
            dout.Write(bytes, 0, 4);
        }

        public override void SerializeEventData(Stream stream, EventData serObject, bool setType = false)
        {
            // Writes only the dictionary, which DeserializeEventData reads back.
            bF.Serialize(stream, serObject.Parameters);
        }

        public override void SerializeOperationRequest(Stream stream, byte operationCode, System.Collections.Generic.Dictionary<byte, object> parameters, bool setType = false)
        {
            // Raw byte first, then the parameter graph, in the order DeserializeOperationRequest
            // reads them.
            SerializeByte(stream, operationCode);
            bF.Serialize(stream, parameters);
        }

        public override void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false)
        {
            SerializeByte(stream, serObject.OperationCode);
            // ReturnCode is an Int16, so it travels as a boxed short, which the (short) cast on
            // read requires.
            bF.Serialize(stream, serObject.ReturnCode);
            bF.Serialize(stream, serObject.DebugMessage);
            bF.Serialize(stream, serObject.Parameters);
        }
    }
}
