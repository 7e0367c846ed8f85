/*
 * Serializable pair of a server string and a port number, used as connection settings.
 */
namespace BeamNetworking
{
    using System;


    [Serializable]
    public class AppSettings
    {
        public string Server;
        public int Port;
    }
}
