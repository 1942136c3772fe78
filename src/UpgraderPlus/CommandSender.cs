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
            try
            {
                // Mono's Socket.Send can mark a socket connected again after another thread
                // closed it; Available throws on a closed socket, which is not connected.
                return sock != null && sock.Connected && sock.Available >= 0;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        public void UpdateHost(String host)
        {
            hostName = host;
        }
    }
}
