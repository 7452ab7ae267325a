/*
 * Connects over TCP to a server on the local machine at the given port and runs one session with
 * it. The session queries the endian byte, opens the data file, and prints the run metadata and
 * device info. It then optionally sets a step size, reads scans in sequence until the server
 * reports an error, and optionally switches device to print a single-channel array. Finally it
 * closes the reader and sends exit. Each request is framed by send and answered through read, get
 * or set on one shared stream. Replies carry no ids, so requests and reads must stay in strict
 * order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace VUVClient
{
    #region VUVClient
    /// <summary>
    /// Example client: drives a running VUVDataServer as its host program does.
    /// </summary>
    public class VUVClient
    {
        // event ids and commands, as RemoteObjectServer, AbstractMSObjectEventHandler,
        // AbstractPluginDataIO and VUVDataIO number them
        private const byte GET_EVENT = 0, SET_EVENT = 1, EXIT_EVENT = 2, ENDIAN_EVENT = 3, M_GET_EVENT = 4;
        private const byte GET_START_TIME = 0, GET_RUN_TIME = 1, GET_SAMPLING_RATE = 2, GET_NUM_OF_SAMPLES = 3;
        private const byte GET_SEQ_READ = 20, GET_MS1 = 22;
        private const byte SET_OPEN_READER = 0, SET_CLOSE_READER = 1;
        private const byte SET_ALTERNATE_DEVICE = 101, GET_SINGLE_CHANNEL_ARRAY = 102, GET_DEVICE_INFO = 103;
        private const byte SET_WAVELENGTH_STEPSIZE = 110;

        /// <summary>
        /// Assigned in Main before any helper runs; calling send or read earlier throws
        /// NullReferenceException.
        /// </summary>
        private static NetworkStream _stream;

        public static void Main(String[] args)
        {
            // Arguments are positional, so giving a step size also requires a device id, and that
            // also triggers the device switch further down.
            if (args.Length < 2 || args.Length > 4)
            {
                Console.WriteLine("Usage: <port number> <data file> [device id] [step size]");
                return;
            }

            using TcpClient client = new TcpClient("127.0.0.1", int.Parse(args[0]));
            _stream = client.GetStream();

            // The endian reply is a single raw byte, not the five-byte get header.
            send(ENDIAN_EVENT, 0, null);
            Console.WriteLine("endian: " + read(1)[0]);
            Console.WriteLine("open: " + set(SET_OPEN_READER, args[1]));
            Console.WriteLine("start time: " + BitConverter.ToDouble(get(GET_START_TIME, out _)));
            Console.WriteLine("run time: " + BitConverter.ToDouble(get(GET_RUN_TIME, out _)));
            Console.WriteLine("sampling rate: " + BitConverter.ToDouble(get(GET_SAMPLING_RATE, out _)));
            Console.WriteLine("number of samples: " + BitConverter.ToInt32(get(GET_NUM_OF_SAMPLES, out _)));
            Console.WriteLine(Encoding.UTF8.GetString(get(GET_DEVICE_INFO, out _)));

            if (args.Length > 3)
            {
                byte error = set(SET_WAVELENGTH_STEPSIZE, args[3]);
                if (error != 0)
                    Console.WriteLine("step size error: " + error);
            }

            byte readError;
            // The loop ends only when GET_SEQ_READ reports a nonzero error; its data bytes are
            // read and discarded.
            for (int scan = 0; ; scan++)
            {
                get(GET_SEQ_READ, out readError);
                if (readError != 0)
                    break;
                send(M_GET_EVENT, GET_MS1, null);
                // Bytes 1 to 4 of this header hold the number of spectra, and byte 0 is ignored.
                // Each spectrum then arrives with its own five-byte length header.
                int count = BitConverter.ToInt32(read(5), 1);
                for (int i = 0; i < count; i++)
                {
                    byte[] spectrum = read(BitConverter.ToInt32(read(5), 1));
                    // Spectrum layout is an int32 point count at 1, a double first value at 5, a
                    // double interval at 13, then floats from 21. For example, 3 points are read
                    // at 21, 25 and 29.
                    int points = BitConverter.ToInt32(spectrum, 1);
                    Console.WriteLine("scan " + scan + ": first " + BitConverter.ToDouble(spectrum, 5)
                        + ", interval " + BitConverter.ToDouble(spectrum, 13) + ", " + points + " points: "
                        + String.Join(" ", Enumerable.Range(0, points).Select(p => BitConverter.ToSingle(spectrum, 21 + p * 4))));
                }
            }

            if (args.Length > 2)
            {
                Console.WriteLine("select " + args[2] + ": " + set(SET_ALTERNATE_DEVICE, args[2]));
                byte[] values = get(GET_SINGLE_CHANNEL_ARRAY, out _);
                // Trailing bytes beyond a multiple of 8 are ignored, so a 20-byte answer yields 2
                // values.
                Console.WriteLine("single channel: " + String.Join(" ",
                    Enumerable.Range(0, values.Length / 8).Select(i => BitConverter.ToDouble(values, i * 8))));
            }

            Console.WriteLine("close: " + set(SET_CLOSE_READER, null));
            send(EXIT_EVENT, 0, null);
        }

        #region protocol
        // frame: event, command, has-args, then the args as UTF-8 lines
        private static void send(byte eventId, byte command, String arg)
        {
            byte[] args = Encoding.UTF8.GetBytes(arg ?? "");
            byte[] frame = new byte[3 + args.Length];
            frame[0] = eventId;
            frame[1] = command;
            // The flag separates null from an empty string: "" sends flag 1 with no bytes.
            frame[2] = (byte)(arg == null ? 0 : 1);
            args.CopyTo(frame, 3);
            _stream.Write(frame, 0, frame.Length);
        }

        private static byte[] read(int length)
        {
            byte[] ret = new byte[length];
            // Blocks until every byte arrives, and throws EndOfStreamException if the connection
            // ends first.
            _stream.ReadExactly(ret, 0, length);
            return ret;
        }

        // answer: error code, 4-byte little-endian length, data
        private static byte[] get(byte command, out byte error)
        {
            send(GET_EVENT, command, null);
            byte[] header = read(5);
            error = header[0];
            // The data is read even when error is nonzero, which keeps the stream aligned for the
            // next reply.
            return read(BitConverter.ToInt32(header, 1));
        }

        private static byte set(byte command, String arg)
        {
            send(SET_EVENT, command, arg);
            // Zero is treated as success, as Main does for the step size.
            return read(1)[0];
        }
        #endregion
    }
    #endregion
}
