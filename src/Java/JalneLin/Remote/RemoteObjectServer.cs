/*
 * Runs a blocking request loop over a connection. It reads three-byte headers made of an event, a
 * command and an argument flag, passes them to the handler and writes the replies. Get replies and
 * each element of a multiple-get reply are framed by a five-byte header: the error code, then a
 * four-byte length in host byte order, which the endian event lets the client learn. Set replies
 * are a single error byte. The loop ends on an exit event or when the connection closes.
 */
using System;
using System.Text;

namespace JalneLin.Remote
{
	public class RemoteObjectServer
	{
		protected const byte GET_EVENT = 0;
		protected const byte SET_EVENT = 1;
		protected const byte EXIT_EVENT = 2;
		protected const byte ENDIAN_EVENT = 3;
		protected const byte M_GET_EVENT = 4;
		protected const int EVENT_ID = 0;
		protected const int COMMAND_ID = 1;
		protected const int ARG_LEN_ID = 2;

		protected AbstractRemoteConnection _connection;
		protected AbstractObjectEventHandler _objEventHandler;
		protected int _bufferSize;

		public RemoteObjectServer(AbstractRemoteConnection server, AbstractObjectEventHandler handler, int maxBufferSize)
		{
			_connection = server;
			_objEventHandler = handler;
			_bufferSize = maxBufferSize;
		}

		public void start()
		{
			byte[] b = new byte[3];
			byte[] outList = null;
			bool isOpen = true;
			while (isOpen)
			{
				// A zero-length read on a closed connection is turned into an exit event, and any
				// other short read is ignored while the loop reads a new header into the start of
				// the buffer.
				int len = _connection.receive(b, 0, 3);
				if (len != 3)
				{
					if (len == 0 && !_connection.isOpen())
					{
						b = new byte[3];
						b[0] = EXIT_EVENT;
					}
					else
					{
						continue;
					}
				}
				string[] args = new string[0];
				// Arguments are read only when the third header byte is non-zero; otherwise the
				// handler gets an empty array.
				if (b[ARG_LEN_ID] > 0)
				{
					args = getArgs();
				}
				switch (b[EVENT_ID])
				{
					case GET_EVENT:
						outList = _objEventHandler.onGetEvent(b[COMMAND_ID], args);
						outList = encodeGetByteArray(outList);
						int counter = outList.Length;
						// send can write fewer bytes than asked, so the offset moves forward by
						// the amount sent until nothing is left; for example, 13 bytes sent as 8
						// and then 5 take two passes.
						do
						{
							counter -= _connection.send(outList, outList.Length - counter, counter);
						} while (counter > 0);
						break;
					case SET_EVENT:
						_objEventHandler.onSetEvent(b[COMMAND_ID], args);
						outList = new byte[1];
						outList[0] = _objEventHandler.getErrorCode();
						_connection.send(outList, 0, 1);
						break;
					case M_GET_EVENT:
						byte[][] tmpMBArr = _objEventHandler.onMultipleGetEvent(b[COMMAND_ID], args);

						// The leading header carries the number of arrays, not a byte length, and
						// then each array follows with its own header; three spectra give a count
						// of 3 and three framed arrays.
						byte[] hBytes = getHeader(_objEventHandler.getErrorCode(), tmpMBArr.Length);
						_connection.send(hBytes, 0, hBytes.Length);

						for (int i = 0; i < tmpMBArr.Length; i++)
						{
							outList = tmpMBArr[i];
							outList = encodeGetByteArray(outList);
							counter = outList.Length;
							do
							{
								counter -= _connection.send(outList, outList.Length - counter, counter);
							} while (counter > 0);
						}
						break;
					case ENDIAN_EVENT:
						outList = new byte[1];
						outList[0] = getEndian();
						_connection.send(outList, 0, 1);
						break;
					case EXIT_EVENT:
						isOpen = false;
						break;
				}
			}
		}

		/// <summary>
		/// The first byte is the handler's current error code, and the size follows in
		/// BitConverter's host order; on a little-endian machine a size of 9 becomes 09 00 00 00.
		/// </summary>
		protected byte[] getHeader(byte errorCode, int size)
		{
			byte[] res = new byte[5];
			res[0] = _objEventHandler.getErrorCode();
			byte[] sizeB = BitConverter.GetBytes(size);
			res[1] = sizeB[0];
			res[2] = sizeB[1];
			res[3] = sizeB[2];
			res[4] = sizeB[3];
			return res;
		}

		protected byte[] encodeGetByteArray(byte[] data)
		{
			byte[] header = getHeader(_objEventHandler.getErrorCode(), data.Length);
			byte[] res = new byte[header.Length + data.Length];
			for (int i = 0; i < header.Length; i++)
			{
				res[i] = header[i];
			}

			for (int i = 0; i < data.Length; i++)
			{
				res[i + header.Length] = data[i];
			}


			return res;
		}

		/// <summary>
		/// Arguments arrive in one receive of at most _bufferSize bytes, decoded as UTF-8 and split
		/// on newlines, so "a\nb" gives ["a", "b"].
		/// </summary>
		private string[] getArgs()
		{
			byte[] argIn = new byte[_bufferSize];
			int size = _connection.receive(argIn, 0, _bufferSize);
			UTF8Encoding encoding = new UTF8Encoding();

			string input = encoding.GetString(argIn, 0, size);

			string[] args = input.Split('\n');
			return args;
		}

		/// <summary>
		/// Reports the byte order that getHeader uses for sizes: 0xFF for big-endian and 0x00 for
		/// little-endian.
		/// </summary>
		protected byte getEndian()
		{
			if (!BitConverter.IsLittleEndian)
			{
				return 0xFF;
			}
			else
			{
				return 0x00;
			}
		}

	}
}
