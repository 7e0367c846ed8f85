/*
 * Declares an empty Protocol class that has only a parameterless constructor.
 */
namespace BeamNetworking
{
    public class Protocol
    {
        public Protocol() { }
    }
}
