namespace JalneLin.Remote
{
	#region AbstractRemoteConnection
	public abstract partial class AbstractRemoteConnection 
	{
		#region abstract methods
		/// <summary>
		/// Connect to the port
		/// </summary>
		/// <param name="portNumber"> the port number </param>
		public abstract void connect(int portNumber);
		/// <summary>
		/// disconnect from port
		/// </summary>
		public abstract void disconnect();
		/// <summary>
		/// Send data packet
		/// </summary>
		/// <param name="data">the data to send</param>
		/// <param name="offset">start position</param>
		/// <param name="length">the data length</param>
		/// <returns>the number of bytes sent</returns>
		public abstract int send(byte[] data, int offset, int length);

		/// <summary>
		/// Receive data packet
		/// </summary>
		/// <param name="data">The data to return the result in</param>
		/// <param name="offset">start position</param>
		/// <param name="length">byte length to fetch</param>
		/// <returns>the number of bytes received</returns>
		public abstract int receive(byte[] data, int offset, int length);

		/// <summary>
		/// Reports whether the peer is still connected. The socket implementation returns false
		/// once the peer has closed and no unread bytes remain.
		/// </summary>
		public abstract bool isOpen();
		#endregion
	}
	#endregion
}
