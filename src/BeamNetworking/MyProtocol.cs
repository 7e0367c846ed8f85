/*
 * Implements the wire format with a mix of raw bytes and formatter output. Opcodes go out as
 * single raw bytes, ints as four BitConverter bytes, and everything else through a BinaryFormatter
 * with an AllowedTypesBinder. Each message is a fixed sequence of values, so each writer and its
 * reader must keep the same order. An operation request is the opcode then the parameters. A
 * response is the opcode, return code, debug message and parameters. Event data is the parameters
 * alone. Readers cast each formatter result to the expected type, so a value of the wrong type
 * throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BeamNetworking
{
    public class MyProtocol : IProtocol
    {
        public BinaryFormatter bF;

        public override string ProtocolType { get { return "MyProtocol"; } }
        public override byte[] VersionBytes { get { return new byte[1]; } }

        public MyProtocol()
        {
            bF = new BinaryFormatter { Binder = new AllowedTypesBinder() };
        }

        #region Deserialize Methods

        #region Deserialize Values

        /// <summary>
        /// ReadByte returns -1 at end of stream, and the cast turns that into 255.
        /// </summary>
        public override byte DeserializeByte(Stream din)
        {
            return (byte)din.ReadByte();
        }

        /// <summary>
        /// Decodes the four bytes in machine byte order, matching SerializeInt; on little-endian
        /// hardware, bytes 01 00 00 00 give 1. Any bytes Read leaves unfilled stay zero.
        /// </summary>
        public override int DeserializeInt(Stream din)
        {
            byte[] buffer = new byte[4];
            din.Read(buffer, 0, 4);
            return BitConverter.ToInt32(buffer, 0);
        }

        #endregion

        public override DisconnectMessage DeserializeDisconnectMessage(Stream stream)
        {
            return new DisconnectMessage { Code = (short)bF.Deserialize(stream), DebugMessage = (string)bF.Deserialize(stream), Parameters = (Dictionary<byte, object>)bF.Deserialize(stream) };
        }

        /// <summary>
        /// The target argument is not used; a new EventData with only Parameters set is returned.
        /// </summary>
        public override EventData DeserializeEventData(Stream din, EventData target = null)
        {
            return new EventData { Parameters = (Dictionary<byte, object>)bF.Deserialize(din) };
        }

        public override OperationRequest DeserializeOperationRequest(Stream stream)
        {
            return new OperationRequest { OperationCode = DeserializeByte(stream), Parameters = (Dictionary<byte, object>)bF.Deserialize(stream) };
        }

        public override OperationResponse DeserializeOperationResponse(Stream stream)
        {
            // ReturnCode must have been written as a boxed short, or the unboxing cast throws.
            return new OperationResponse { OperationCode = DeserializeByte(stream), ReturnCode = (short)bF.Deserialize(stream), DebugMessage = (string)bF.Deserialize(stream), Parameters = (Dictionary<byte, object>)bF.Deserialize(stream) };
        }

        #endregion

        #region Serialize Methods

        /// <summary>
        /// setType is ignored here and in the other Serialize methods.
        /// </summary>
        public override void Serialize(Stream dout, object serObject, bool setType = false)
        {
            bF.Serialize(dout, serObject);
        }

        #region Serialize Values

        public override void SerializeByte(Stream dout, byte serObject, bool setType = false)
        {
            dout.WriteByte(serObject);
        }

        public override void SerializeInt(Stream dout, int serObject, bool setType = false)
        {
            dout.Write(BitConverter.GetBytes(serObject), 0, 4);
        }

        #endregion

        public override void SerializeEventData(Stream stream, EventData serObject, bool setType = false)
        {
            bF.Serialize(stream, serObject.Parameters);
        }

        /// <summary>
        /// The opcode is written raw before the formatter output, so the reader can get it back
        /// with a single ReadByte.
        /// </summary>
        public override void SerializeOperationRequest(Stream stream, byte operationCode, Dictionary<byte, object> parameters, bool setType = false)
        {
            SerializeByte(stream, operationCode, false);
            bF.Serialize(stream, parameters);
        }

        public override void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false)
        {
            SerializeByte(stream, serObject.OperationCode, false);
            bF.Serialize(stream, serObject.ReturnCode);
            bF.Serialize(stream, serObject.DebugMessage);
            bF.Serialize(stream, serObject.Parameters);
        }
        #endregion
    }
}
