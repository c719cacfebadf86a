using System;
using System.Text;
using System.Net.Sockets;

using System.Threading;

namespace memcached_ctrler
{
    /// <summary>
    /// Invoked on the background receive thread, not the UI thread, so a form handler must marshal
    /// before touching controls.
    /// </summary>
    public delegate void OnReceiveDataDelegate(string content);
    class Telnet
    {
        public OnReceiveDataDelegate OnReceiveData;
        
        /// <summary>
        /// Declare Private members
        /// </summary>
        private TcpClient _telnet_tcp_client;
        /// <summary>
        /// Telnet option codes as sent on the wire; IAC (255) starts every command sequence.
        /// </summary>
        private enum Verbs
        {
            WILL = 251, WONT = 252, DO = 253, DONT = 254, IAC = 255
        }
        private string _host;
        private int _port;
        private Thread _t;
        
        public Telnet(string host,int port)
        {
            _host = host;
            _port = port;
        }
        
        public void Connect()
        {            
            // Connects synchronously and throws if the host cannot be reached, so the receive
            // thread is started only after a live socket exists.
            _telnet_tcp_client = new TcpClient(_host, _port);
            _t = new Thread(new ThreadStart(LoopReceiveData));
            _t.Start();
                        
        }

        public void ExecCommand(string strcmd)
        {            
            if (_telnet_tcp_client.Connected)
            {
                /* connected */
                SendData(strcmd + "\r\n");
            }
        }

        public void SendData(string strcmd)
        {
           
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(strcmd.Replace("\0xFF", "\0xFF\0xFF"));
            _telnet_tcp_client.GetStream().Write(buf, 0, buf.Length);
            _telnet_tcp_client.GetStream().Flush();
            
        }


        /// <summary>
        /// Runs on its own thread until the socket reports disconnected, as it does once the server
        /// has closed; empty texts are not handed on. Any read or write error ends the loop, and
        /// its message goes only to the console.
        /// </summary>
        private void LoopReceiveData()
        {
            try
            {
                while (this._telnet_tcp_client.Connected)
                {
                    string strRecvContent = this.ReceiveData();
                    if (null != this.OnReceiveData && !string.IsNullOrEmpty(strRecvContent))
                    {
                        this.OnReceiveData(strRecvContent);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Returns one batch of text: it keeps reading while bytes are already buffered, so a reply
        /// split across packets is usually delivered as one string. Returns null if the socket is
        /// not connected.
        /// </summary>
        private string ReceiveData()
        {
            int input;
            StringBuilder sb = new StringBuilder();
            
            if (!_telnet_tcp_client.Connected)
                return null;
            do
            {
                input = _telnet_tcp_client.GetStream().ReadByte();

                // -1 means the remote side closed the stream: the client is closed, so the loop
                // ends, and whatever was gathered so far is still returned.
                if (input == -1) { _telnet_tcp_client.Close(); break; }
                if (input == (int)Verbs.IAC)
                {                   
                    int verb = _telnet_tcp_client.GetStream().ReadByte();
                    if (verb == -1) break;

                    switch (verb)
                    {
                        // A doubled IAC is an escaped literal 255 data byte.
                        case (int)Verbs.IAC:
                            sb.Append((char)verb);
                            break;
                        case (int)Verbs.DO:
                        case (int)Verbs.DONT:
                        case (int)Verbs.WILL:
                        case (int)Verbs.WONT:
                            // Every option request is refused: DO gets WONT, while WILL, WONT and
                            // DONT all get DONT, so no option is ever enabled.
                            int option = _telnet_tcp_client.GetStream().ReadByte();
                            if (option == -1) break;
                            _telnet_tcp_client.GetStream().WriteByte((Byte)Verbs.IAC);
                            _telnet_tcp_client.GetStream().WriteByte(verb == (int)Verbs.DO ? (Byte)Verbs.WONT : (Byte)Verbs.DONT);
                            _telnet_tcp_client.GetStream().WriteByte((Byte)option);
                            break;
                        default: //ignore other command
                            break;
                    }

                }
                else // Data received
                {
                    // The byte already read is kept, then up to 8192 more that are already buffered
                    // are read in one call, e.g. a 20-byte reply yields this byte plus 19 from the buffer.
                    sb.Append( (char)input);
                   
                    Byte[] buffer = new Byte[8192];
                    int nCurrReadCount = 0;

                    {
                        NetworkStream networkStream = _telnet_tcp_client.GetStream();                         

                        if (networkStream.CanRead && _telnet_tcp_client.Available > 0)
                        {                            
                            nCurrReadCount = networkStream.Read(buffer, 0, buffer.Length);

                            sb.Append(System.Text.Encoding.ASCII.GetString(buffer, 0, nCurrReadCount));
                        }
                                    
                    }
                    
                    
                }
            }
            while (_telnet_tcp_client.Available > 0);
            return sb.ToString();
        }

        public bool IsConnected()
        {
            // Safe to call before Connect, when no client exists yet.
            return _telnet_tcp_client!=null&&_telnet_tcp_client.Connected;
        }

        public void Close()
        {
            try
            {
                // The thread is stopped before the socket is closed, so the loop does not go on
                // reading from a disposed client. Each step has its own try so a failure in one
                // does not skip the other.
                _t.Abort();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            try
            {
                _telnet_tcp_client.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
