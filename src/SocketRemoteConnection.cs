/*
 * Acts as a TCP server on the loopback address that accepts one client. connect must run first,
 * and the other methods all use the socket it accepts.
 */
using System.Net;
using System.Net.Sockets;

namespace JalneLin.Remote
{
	#region SocketRemoteConnection
    public class SocketRemoteConnection : AbstractRemoteConnection
    {
        #region private variables
		private Socket _client;
        private TcpListener _listener;
		#endregion

        #region overridden methods

        public override void connect(int portNumber)
        {
            _listener = new TcpListener(IPAddress.Loopback, portNumber);
            _listener.Start();

            // Port 0 lets the system choose a free port, so the assigned port is read back and
            // printed.
            if (portNumber == 0)
            {
                int portNum = ((IPEndPoint)_listener.LocalEndpoint).Port;
                SystemOut.printPortNumber(portNum);
                SystemOut.printExePath();
            }

            // Blocks until a client connects.
            _client = _listener.AcceptSocket();
        }

		public override void disconnect()
		{
            _client.Close();
			_client = null;
		}

		public override int send(byte[] data, int offset, int length)
		{
			return _client.Send(data, offset, length, SocketFlags.None);
		}

		public override int receive(byte[] data, int offset, int length)
		{
			return _client.Receive(data, offset, length, SocketFlags.None);
		}

		public override bool isOpen()
		{
			// A socket that polls as readable with no bytes available means the peer has closed
			// the connection.
			return !(_client.Poll(1, SelectMode.SelectRead) && _client.Available == 0);
		}

		public override void close()
		{
			_client.Close();
			_listener.Stop();
		}
		#endregion
	}
	#endregion
}
