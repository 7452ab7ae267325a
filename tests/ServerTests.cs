/*
 * Starts VUVDataServer.Main on a background thread for each test, captures the console to find the
 * port it prints, and talks to it over one TCP stream. A request is three bytes (event id,
 * command, argument flag) followed by the UTF-8 argument. A GET reply is an error byte, an Int32
 * length and the payload; a SET reply is one status byte; an M_GET reply is a count followed by
 * items that each carry their own length header. Data files are written in the stub's text format
 * into a fresh temporary folder and opened with SET_OPEN_READER before they are queried, and xUnit
 * builds a new instance, and so a new server, for each test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace JalneLin.Remote.Tests
{
    /// <summary>
    /// Each job over the socket, with the server started as the host starts it.
    /// </summary>
    public class ServerTests : IDisposable
    {
        // event ids of RemoteObjectServer
        private const byte GET = 0, SET = 1, EXIT = 2, ENDIAN = 3, M_GET = 4;
        // commands of AbstractMSObjectEventHandler, AbstractPluginDataIO and VUVDataIO
        private const byte GET_START_TIME = 0, GET_RUN_TIME = 1, GET_SAMPLING_RATE = 2, GET_NUM_OF_SAMPLES = 3,
            GET_NUM_OF_SPECTRA = 4, GET_SCAN_ACQUISITION_TIME = 5, GET_SEQ_READ = 20, GET_DIRECT_READ = 21, GET_MS1 = 22;

        // wavelengths 120, 122.5, 125; three scans
        private const string FILE = "wavelengths\t120\t122.5\t125\nfilter\tLow\t120\t122.5\nfilter\tHigh\t125\t125\n" +
            "0.5\t1\t2\t4\n1.0\t0.5\t1\t3\n1.5\t2\t2\t2\n";

        private readonly string _folder = Directory.CreateTempSubdirectory("vuv").FullName;
        /// <summary>
        /// The server's output lands here, and the port number is read back from it.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private Thread _server;
        private NetworkStream _stream;

        public ServerTests()
        {
            Console.SetOut(_output);
            _server = new Thread(() => RemoteConnection.VUVDataServer.Main(new[] { "0", "65536" }));
            // A background thread does not keep the test process alive if Main has not returned.
            _server.IsBackground = true;
            _server.Start();
            _stream = connectToPrinted(0).GetStream();
        }

        // connects to the index-th port printed
        private TcpClient connectToPrinted(int index)
        {
            MatchCollection ports = null;
            // Polls every 50 ms for up to 200 rounds, about 10 s, until at least index + 1 port
            // tags are printed; index 1 waits for a second listener.
            for (int i = 0; i < 200 && (ports == null || ports.Count <= index); i++)
            {
                Thread.Sleep(50);
                lock (Console.Out) ports = Regex.Matches(_output.ToString(), "<PORTNUMBER>(\\d+)</PORTNUMBER>");
            }
            Assert.True(ports.Count > index, "no port printed");
            TcpClient client = new TcpClient("127.0.0.1", int.Parse(ports[index].Groups[1].Value));
            // A missing reply then fails the test after 10 s instead of hanging it.
            client.ReceiveTimeout = 10000;
            return client;
        }

        public void Dispose()
        {
            _stream.Dispose();
            Directory.Delete(_folder, true);
        }

        #region protocol
        private byte[] read(int length)
        {
            byte[] ret = new byte[length];
            _stream.ReadExactly(ret, 0, length);
            return ret;
        }

        private void send(byte eventId, byte command, string arg)
        {
            byte[] args = Encoding.UTF8.GetBytes(arg ?? "");
            // A null argument sends flag 0 and no bytes, while an empty string sends flag 1 and no
            // bytes.
            _stream.Write(new byte[] { eventId, command, (byte)(arg == null ? 0 : 1) }.Concat(args).ToArray());
        }

        private byte[] get(byte command, string arg, out byte error)
        {
            send(GET, command, arg);
            byte[] header = read(5);
            error = header[0];
            // The length is decoded in this machine's byte order, and the payload is read even
            // when it is empty, so the stream stays aligned for the next request.
            return read(BitConverter.ToInt32(header, 1));
        }

        private byte[] get(byte command, string arg = null)
        {
            byte error;
            byte[] ret = get(command, arg, out error);
            Assert.Equal(0, error);
            return ret;
        }

        private byte set(byte command, string arg = null)
        {
            send(SET, command, arg);
            return read(1)[0];
        }

        private double[] getDoubles(byte command)
        {
            byte[] data = get(command);
            // Every 8 bytes become one double, and any leftover bytes are dropped.
            return Enumerable.Range(0, data.Length / 8).Select(i => BitConverter.ToDouble(data, i * 8)).ToArray();
        }

        private void open(string text)
        {
            // A GUID name keeps each file apart, and Dispose deletes the folder with them.
            string file = Path.Combine(_folder, Guid.NewGuid() + ".txt");
            File.WriteAllText(file, text);
            Assert.Equal(0, set(AbstractMSObjectEventHandler.SET_OPEN_READER, file));
        }

        // the current scan's one spectrum: start, interval, absorbances
        private void assertSpectrum(double start, double interval, float[] values)
        {
            send(M_GET, GET_MS1, null);
            byte[] header = read(5);
            Assert.Equal(0, header[0]);
            Assert.Equal(1, BitConverter.ToInt32(header, 1));
            // Only the item's length is used from its own five-byte header before the item is
            // read.
            byte[] item = read(BitConverter.ToInt32(read(5), 1));
            // Item layout: type byte at 0, Int32 count at 1, start at 5, interval at 13, floats
            // from 21, so three values make 33 bytes.
            Assert.Equal(DefaultSpectralSample.COMPACTED_MASS, item[0]);
            Assert.Equal(values.Length, BitConverter.ToInt32(item, 1));
            Assert.Equal(start, BitConverter.ToDouble(item, 5));
            Assert.Equal(interval, BitConverter.ToDouble(item, 13));
            Assert.Equal(values, Enumerable.Range(0, values.Length).Select(i => BitConverter.ToSingle(item, 21 + i * 4)));
        }
        #endregion

        [Fact]
        public void startAnswersEndianAndExits()
        {
            send(ENDIAN, 0, null);
            // The endian answer is a single byte with no length header.
            Assert.Equal(0, read(1)[0]);
            send(EXIT, 0, null);
            // EXIT makes Main return, so the thread must end.
            Assert.True(_server.Join(10000));

            // open while the host's bytes wait unread, closed once it hangs up and all is read
            SocketRemoteConnection connection = new SocketRemoteConnection();
            // connect blocks until a host arrives, so it runs on its own thread, and the port it
            // prints is the second tag.
            Thread accept = new Thread(() => connection.connect(0));
            accept.Start();
            TcpClient host = connectToPrinted(1);
            Assert.True(accept.Join(10000));
            host.GetStream().Write(new byte[] { ENDIAN, 0, 0 });
            Thread.Sleep(200);
            Assert.True(connection.isOpen());
            Assert.Equal(3, connection.receive(new byte[3], 0, 3));
            host.Close();
            Assert.Equal(0, connection.receive(new byte[3], 0, 3));
            Assert.False(connection.isOpen());
        }

        [Fact]
        public void openReadsRunHeader()
        {
            open(FILE);
            // From scan times 0.5, 1.0 and 1.5: start 0.5, run time 1.5 − 0.5 = 1.0, sampling rate
            // 1 / 0.5 = 2.0.
            Assert.Equal(0.5, getDoubles(GET_START_TIME)[0]);
            Assert.Equal(1.0, getDoubles(GET_RUN_TIME)[0]);
            Assert.Equal(2.0, getDoubles(GET_SAMPLING_RATE)[0]);
            Assert.Equal(3, BitConverter.ToInt32(get(GET_NUM_OF_SAMPLES)));
            Assert.Equal(3, BitConverter.ToInt32(get(GET_NUM_OF_SPECTRA)));
            Assert.Equal(new[] { 0.5, 1.0, 1.5 }, getDoubles(GET_SCAN_ACQUISITION_TIME));
        }

        [Fact]
        public void sequentialReadGoesPastTheBufferAndEnds()
        {
            StringBuilder file = new StringBuilder("wavelengths\t120\t122.5\t125\n");
            // Scan i has time i and absorbances i, i + 0.5 and i + 1, with the half written in the
            // invariant culture the stub parses.
            for (int i = 0; i < 55; i++)
                file.Append(i + "\t" + i + "\t" + (i + 0.5).ToString(CultureInfo.InvariantCulture) + "\t" + (i + 1) + "\n");
            open(file.ToString());

            byte error;
            for (int i = 0; i < 55; i++)
            {
                byte[] att = get(GET_SEQ_READ);
                // The reply to a read carries the scan type and an Int32 of 1, and the spectrum
                // itself comes from M_GET.
                Assert.Equal(AbstractMSObjectEventHandler.MS_SCAN, att[0]);
                Assert.Equal(1, BitConverter.ToInt32(att, 1));
                // Wavelengths 120, 122.5 and 125 give start 120 and interval 2.5.
                assertSpectrum(120, 2.5, new[] { i, i + 0.5f, i + 1 });
            }
            // A 56th read, past the last scan, answers empty with error 101.
            Assert.Empty(get(GET_SEQ_READ, null, out error));
            Assert.Equal(101, error);
        }

        [Fact]
        public void directReadAtIndex()
        {
            open(FILE);
            get(GET_DIRECT_READ, "1");
            // Index 1 is the second scan, whose absorbances are 0.5, 1 and 3.
            assertSpectrum(120, 2.5, new[] { 0.5f, 1, 3 });

            byte error;
            get(GET_DIRECT_READ, "3", out error);
            // Index 3 is past the three scans.
            Assert.Equal(101, error);
        }

        [Fact]
        public void deviceInfoListsFullSpectrumAndFilters()
        {
            open(FILE);
            XDocument xml = XDocument.Parse(Encoding.UTF8.GetString(get(AbstractPluginDataIO.GET_DEVICE_INFO)));
            // The full spectrum comes first, then the filters in file order.
            Assert.Equal(new[] { "fullms", "Low", "High" }, xml.Descendants("identifier").Select(e => e.Value));
            Assert.Equal("Full MS", xml.Descendants("name").First().Value);
        }

        [Fact]
        public void singleChannelSumsOrFilters()
        {
            open(FILE);
            // With no alternate device, each value is a scan's absorbance sum: 1 + 2 + 4 = 7, 0.5
            // + 1 + 3 = 4.5, 2 + 2 + 2 = 6.
            Assert.Equal(new[] { 7, 4.5, 6 }, getDoubles(AbstractPluginDataIO.GET_SINGLE_CHANNEL_ARRAY));
            Assert.Equal(0, set(AbstractPluginDataIO.SET_ALTERNATE_DEVICE, "Low"));
            // Low spans 120 to 122.5, so the stub averages two absorbances: (1 + 2) / 2 = 1.5,
            // (0.5 + 1) / 2 = 0.75, (2 + 2) / 2 = 2.
            Assert.Equal(new[] { 1.5, 0.75, 2 }, getDoubles(AbstractPluginDataIO.GET_SINGLE_CHANNEL_ARRAY));
        }

        [Fact]
        public void stepSizeInterpolatesAndRejectsNonNumbers()
        {
            open(FILE);
            Assert.Equal(0, set(VUVDataIO.SET_WAVELENGTH_STEPSIZE, "1.25"));
            get(GET_DIRECT_READ, "0");
            // A step of 1.25 over 120–125 gives five wavelengths: 121.25 lies midway between
            // absorbances 1 and 2, giving 1.5, and 123.75 midway between 2 and 4, giving 3.
            assertSpectrum(120, 1.25, new[] { 1, 1.5f, 2, 3, 4 });

            // A step that is not a number is refused with status 110.
            Assert.Equal(110, set(VUVDataIO.SET_WAVELENGTH_STEPSIZE, "wide"));
        }

        [Fact]
        public void closeThenOpenAnother()
        {
            open(FILE);
            Assert.Equal(0, set(AbstractMSObjectEventHandler.SET_CLOSE_READER));
            open("wavelengths\t200\t201\n3\t0.25\t0.5\n4\t1\t2\n");
            // The second file's two scans replace the first file's three.
            Assert.Equal(2, BitConverter.ToInt32(get(GET_NUM_OF_SAMPLES)));
            get(GET_DIRECT_READ, "1");
            // Wavelengths 200 and 201 give start 200 and interval 1.
            assertSpectrum(200, 1, new[] { 1f, 2 });
        }

        [Fact]
        public void unknownGetAnswersError()
        {
            byte error;
            // Command 99 is unknown and no file is open.
            Assert.Empty(get(99, null, out error));
            Assert.Equal(101, error);
        }
    }
}
