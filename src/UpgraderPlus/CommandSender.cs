using System;
using System.Net.Sockets;

namespace UpgraderPlus
{
    /// <summary>
    /// A socket connection to the terminal that sends commands and hands
    /// the answers to the terminal platform.
    /// </summary>
    public abstract class CommandSender
    {
        protected int port;
        protected String hostName;
        protected TerminalPlatform terminal;
        protected Socket sock;

        protected abstract void Receive();

        public abstract void Send(Byte[] data, int dataLen);

        public bool IsConnected()
        {
            return sock != null && sock.Connected;
        }

        public void UpdateHost(String host)
        {
            hostName = host;
        }
    }
}
