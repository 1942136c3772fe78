using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Timers;

namespace UpgraderPlus
{
    /// <summary>
    /// Sends ZING commands over TCP to the terminal. Each connection serves one reply, because
    /// Receive closes the socket after the first data arrives.
    /// </summary>
    public class ZingSender : CommandSender
    {
        // Port 1827 is zing port
        public const int ZING_PORT_NUMBER = 1827;
        /// <summary>
        /// Connect timer covers BeginConnect until ConnectCallback. Response timer runs from each
        /// Send until the first bytes arrive. Both are one-shot (AutoReset false).
        /// </summary>
        public const int ZING_CONNECT_TIMER_INTERVAL = 11000;    // 11 secs
        public const int ZING_RESPONSE_TIMER_INTERVAL = 5000;    // 5 secs

        public System.Timers.Timer tmrResponse;
        private System.Timers.Timer tmrConnect;

        private bool isWaitingForResponse;

        // To handle the receive in another thread
        private Thread receiveThread;


        // To attach the error handler to a connect only
        private bool flagHandleError;

        public ZingSender(String host, TerminalPlatform term)
            : base()
        {
            port = ZING_PORT_NUMBER;
            hostName = host;
            terminal = term;

            // Replaced by a new socket on every Connect.
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tmrResponse = new System.Timers.Timer();
            tmrResponse.AutoReset = false;
            tmrResponse.Interval = ZING_RESPONSE_TIMER_INTERVAL;
            tmrResponse.Elapsed += new ElapsedEventHandler(HandleResponseTimeout);

            tmrConnect = new System.Timers.Timer();
            tmrConnect.AutoReset = false;
            tmrConnect.Interval = ZING_CONNECT_TIMER_INTERVAL;
            tmrConnect.Elapsed += new ElapsedEventHandler(HandleConnectionTimeout);
        }

        /// <summary>
        /// The polling operation is not aggressive and waits for a byte from
        /// the remote.
        /// </summary>
        protected override void Receive()
        {
            // Every pass ends the loop: success and error both clear the flag, and finally calls
            // Disconnect, which clears it as well.
            isWaitingForResponse = true;
            while (isWaitingForResponse)
            {
                try
                {
                    CommunicationObject responseData = new CommunicationObject();
                    byte[] data = new Byte[255];

                    // Blocks until bytes arrive. Zero means the remote closed; it is turned into a
                    // SocketException so the catch reports it. Only what this one call returns is
                    // kept, at most 255 bytes.
                    int dataLen = sock.Receive(data);
                    if (dataLen <= 0)
                    {
                        // raise exception
                        throw new SocketException();
                    }
                    // Stopped before the reply is handed on, so an answered request is not also
                    // reported as a response timeout.
                    tmrResponse.Stop();

                    byte[] received = new Byte[dataLen];

                    Array.Copy(data, 0, received, 0, dataLen);
                    isWaitingForResponse = false;

                    responseData.data = new List<byte>(received);

                    // The socket is closed before the terminal sees the data, so any further
                    // command needs a new Connect.
                    if (IsConnected())
                    {
                        sock.Shutdown(SocketShutdown.Both);
                        sock.Disconnect(true);
                        sock.Close();
                    }
                    terminal.HandleDataArrival(responseData, CommunicationType.ZING);
                }
                catch (Exception ex)
                {
                    //A response still awaited is lost (a Disconnect() stops the wait first): the terminal is told.
                    if (isWaitingForResponse)
                    {
                        CommunicationObject result = new CommunicationObject();
                        result.errMsg = ex.ToString();
                        terminal.HandleCommunicationError(result, CommunicationType.ZING);
                    }
                    // Cleared before closing so the closing itself is not reported as a lost
                    // response.
                    isWaitingForResponse = false;
                    if (IsConnected())
                    {
                        sock.Shutdown(SocketShutdown.Both);
                        sock.Disconnect(true);
                        sock.Close();
                    }
                }
                finally
                {
                    // Runs even when the socket is already closed. IsConnected is then false, so
                    // it only logs and stops both timers.
                    this.Disconnect();
                }

            }
        }

        public override void Send(Byte[] data, int dataLen)
        {
            try
            {
                // Started before Send, so a slow Send counts toward the 5 seconds.
                tmrResponse.Start();
                sock.Send(data, 0, dataLen, SocketFlags.None);
            }
            catch (Exception ex)
            {

                // Only reconnects; this call does not send the bytes again. A failing reconnect is
                // swallowed here, and Connect logs its own errors.
                tmrResponse.Stop();
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "Zing error sending " + ex.ToString());
                try
                {
                    Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "Resending");
                    Disconnect();
                    Connect();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Connect()
        {
            try
            {
                Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: Zing.Connect()");

                // Raising the flag lets errors during this connect reach the terminal. It is
                // cleared once connected or on a connect timeout.
                if (sock == null || !IsConnected())
                {
                    // attach the error handler so that if the connection is terminated while
                    // waiting to connect then this error handler is called. i.e. It fails
				    
                    flagHandleError = true;

                    // A fresh socket each attempt, since a closed Socket cannot connect again.
                    sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    //Start the connection timer (11 seconds) in case no terminal response is received.
                    tmrConnect.Start();

                    // hostName must be a literal IP address. IPAddress.Parse throws
                    // FormatException on a host name, and the catch only logs it. The connect
                    // timer is already running, so the terminal still hears of it as a timeout
                    // after 11 seconds.
                    sock.BeginConnect(new IPEndPoint(IPAddress.Parse(hostName), port), new AsyncCallback(ConnectCallback), sock);
                }
                else
                {
                    // We are already connected we should be so theoretically this should
                    // never run 
                    Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "Trying to connect when it's already connected.");
                }
            }
            catch (Exception ex)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "Zing error connecting " + ex.ToString());
            }
        }

        public void Disconnect()
        {
            try
            {
                Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: Zing.Disconnect()");

                // this function will be called by the UI to disconnect
                // in addition failed connections will call this function whether
                // successful or not! since our server is quite slow!!!!
                if (sock != null && IsConnected())
                {
                    Logging.LogMessage(EnumLogLevel.DETAIL, "IT IS CONNECTED. DISCONNECTING!");
                    // Cleared before closing, so the exception this raises in the blocked Receive
                    // is not reported as an error.
                    isWaitingForResponse = false; // this should cause the polling operation to stop

                    sock.Shutdown(SocketShutdown.Both);
                    sock.Disconnect(true);
                    sock.Close();
                }
                else
                {
                    Logging.LogMessage(EnumLogLevel.DETAIL, "IT IS already DISCONNECTED. !");
                }
            }
            catch (Exception ex)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "Error diconnecting. Error Message : " +
                                    ex.ToString());
            }
            // Both timers stop even when the socket was already closed or closing threw.
            tmrConnect.Stop();
            tmrResponse.Stop();
        }

        /// <summary>
        /// This function is the callback to the connect event and is called whenever the connect
        /// event fires and the connection is complete. the result being
        /// success or failure. The socket is retrieved and the connection is checked. if the  
        /// connection is established then we call the HandleConnectionEstablished. This implementation
        /// is a safety on top that lets us check if we are actually connected or not as we might
        /// tell the UI that it is connected prematurely.
        /// </summary>
        /// <param name="ar"></param>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket s = (Socket)ar.AsyncState;
                // Throws if the connect failed; the catch then reports through HandleError.
                s.EndConnect(ar);

                //No Exception errors until this point. Stop the connection timer. 
                //The response is now monitored in the Receive Function.
                tmrConnect.Stop();

                //check to see if really connected
                if (IsConnected())
                {
                    // The flag stays raised while the receive thread starts and the terminal is
                    // notified.
                    HandleConnectionEstablished();
                    flagHandleError = false;
                }
            }
            catch (Exception ex)
            {
                tmrConnect.Stop();
                HandleError(ex.ToString());
            }
        }

        /// <summary>
        /// The connect timer is stopped although it is started in connect method.
        /// This is because a connection has been established; a background receive thread
        /// is started for the listening operation and the terminal is notified.
        /// </summary>
        private void HandleConnectionEstablished()
        {
            tmrConnect.Stop();
            isWaitingForResponse = true;
            receiveThread = new Thread(new ThreadStart(Receive));
            // Background, so a Receive still blocked does not keep the process alive on exit.
            receiveThread.IsBackground = true;
            receiveThread.Start();
            // The terminal is told only after the receive thread runs, so a reply to a command
            // sent from its handler is not missed.
            terminal.HandleConnectionEstablished(CommunicationType.ZING);
        }

        /// <summary>
        /// This is executed when there is a command processed in the UI who's parameter
        /// happens to be a long int or the parameter is not in the range of a Byte to begin with.
        /// For a negative parameter the high bit of the first parameter byte is set to 0x80
        /// to identify that the value is a negative number.
        /// </summary>
        /// <param name="cmd">Command Message</param>
        /// <param name="param">the parameter for the command</param>
        public void SendZINGCommandAndParamLong(ZINGCommands cmd, long param)
        {
            Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: SendZINGCommandAndParamLong()");
            Logging.LogMessage(EnumLogLevel.INFO, "ZING Request :\t" + Utility.ZingInfo(cmd) +
                ", param=" + param.ToString());

            // 8-byte frame: two zero bytes, the command in two bytes, the parameter in four bytes,
            // most significant first. Command 0x0102 with param 300 gives 00 00 01 02 00 00 01 2C.
            Byte[] data = new Byte[8];

            Byte option = 0x00;
            long temp = param;

            data[0] = 0x00;
            data[1] = 0x00;
            // The command is split into high and low byte, 0x0203 giving 02 03. The byte casts
            // keep only the low 16 bits of the command.
            data[2] = (Byte)((int)cmd / 256);
            data[3] = (Byte)((int)cmd % 256);
            // For param -1: the mask gives 0x7FFFFFFF, the bytes are 7F FF FF FF, and the 0x80
            // option then makes data[4] FF. Only the low 32 bits of a positive param are sent:
            // 0x100000001 gives 00 00 00 01.
            if (param < 0)
            {
                option = 0x80;
                temp &= 0x7FFFFFFF; //clear the bit
            }

            for (int i = 0; i < 4; i++)
            {
                data[7 - i] = (Byte)(temp & 0xFF);
                temp /= 256;
            }
            data[4] |= option;

            Send(data, data.Length);
        }

        public void SendZINGCommandAndParamByte(ZINGCommands cmd, Byte param)
        {
            Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: SendZINGCommandAndParamByte()");
            Logging.LogMessage(EnumLogLevel.INFO, "ZING Request :\t" + Utility.ZingInfo(cmd) +
                ", param=" + param.ToString());

            // truncate the value just to be sure - there should be a warning
            // as this because the caller has specified the value wrongly
            Byte temp = param;

            // 5-byte frame: the same 4-byte header plus one parameter byte.
            Byte[] data = new Byte[5];

            if ((temp & ~0xFF) != 0)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "ERROR - " +
                            "SendZINGCommandAndParamByte parameter out of range: "
                            + param.ToString());
                temp &= 0xFF;
            }

            // 4 bytes is Message Length
            data[0] = 0x00;
            data[1] = 0x00;
            // 2 bytes command
            data[2] = (Byte)((int)cmd / 256);
            data[3] = (Byte)((int)cmd % 256);
            // 1 byte param
            data[4] = temp;

            Send(data, data.Length);
        }

        public void SendZINGCommand(ZINGCommands cmd)
        {
            Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: SendZINGCommand()");
            Logging.LogMessage(EnumLogLevel.INFO, "ZING Request :\t" + Utility.ZingInfo(cmd));

            // 4-byte frame of header only; the first two bytes are always zero.
            Byte[] data = new Byte[4];

            // 4 bytes is Message Length
            data[0] = 0x00;
            data[1] = 0x00;
            // 2 bytes command
            data[2] = (Byte)((int)cmd / 256);
            data[3] = (Byte)((int)cmd % 256);

            Send(data, data.Length);
        }

        /// <summary>
        /// The terminal is told only while a connect is in progress, meaning the flag is raised.
        /// Otherwise the error is only logged.
        /// </summary>
        public void HandleError(String msg)
        {
            CommunicationObject result = new CommunicationObject();
            tmrConnect.Stop();

            //flagHandleError mentioned above ensures that this handle is only attached to
            //a connect call
            isWaitingForResponse = false; // this should stop the receive poll

            Logging.LogMessage(EnumLogLevel.INFO, "[Call]: sckZING_Error().  " + msg);

            // do the error handler specifics in the terminal
            if (flagHandleError)
            {
                result.errMsg = msg;
                terminal.HandleCommunicationError(result, CommunicationType.ZING);
                // this way we know what the error is
                // to generate a notifiction as necessary
            }

            // receive shouldve taken care of shutting down the connection
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the terminal handler runs
        /// off the UI thread.
        /// </summary>
        private void HandleResponseTimeout(object sender, EventArgs e)
        {
            tmrResponse.Stop();
            terminal.HandleResponseTimeout(CommunicationType.ZING);
        }

        /// <summary>
        /// Clearing the flag after Disconnect means a late ConnectCallback failure is not reported
        /// in addition to this timeout.
        /// </summary>
        private void HandleConnectionTimeout(object sender, EventArgs e)
        {
            tmrResponse.Stop();
            tmrConnect.Stop();
            Disconnect();
            flagHandleError = false;
            terminal.HandleConnectionTimeout(CommunicationType.ZING);
        }

        ~ZingSender()
        {
            sock.Close();
        }
    }
}
