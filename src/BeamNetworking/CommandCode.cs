/*
 * Byte codes that start each framed command; the TCP class writes them when sending and switches
 * on them when receiving.
 */
namespace BeamNetworking
{
	public class CommandCode
	{
		public const byte Connect = 255;
		public const byte Disconnect = 254;
		public const byte SendReliable = 253;

		public const byte Ping = 251;
		public const byte FetchTime = 250;

		public const byte Ack = 249;


	}
}
