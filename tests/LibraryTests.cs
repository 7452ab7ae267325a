/*
 * Checks two pieces that handler authors build on, with no server or data file involved: how
 * DefaultMSObjectEventHandler keeps the preferred ion polarity, and the byte layout
 * DefaultSpectralSample gives each spectrum type. The nested Handler fills the abstract reader
 * hooks with empty bodies, so only the base class's event handling runs. The first test sets a
 * value with onSetEvent and reads it back through onGetEvent and onMultipleGetEvent as UTF-8. The
 * second test decodes each stored spectrum with a little-endian BinaryReader and checks that no
 * bytes are left over.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace JalneLin.Remote.Tests
{
    /// <summary>
    /// The parts that the project offers to other event handlers.
    /// </summary>
    public class LibraryTests
    {
        // stands where a handler author's class would
        private class Handler : DefaultMSObjectEventHandler
        {
            /// <summary>
            /// The reader hooks open nothing and return no samples, which is enough for tests that
            /// only set and read key-value data.
            /// </summary>
            protected override void setOpenReader(String file) { }
            protected override void setCloseReader() { }
            protected override AbstractSpectralSample getReadSequential() { return null; }
            protected override AbstractSpectralSample getReadDirect(int index) { return null; }
        }

        private const byte GET_MISC_INFO = 6, GET_KEY_VALUE = 10;

        [Fact]
        public void preferredIonPolarityIsKeptAsOneMiscInfoEntry()
        {
            Handler handler = new Handler();
            // Each setting value pairs with the mode name at the same index, so value 7 must give
            // the unspecified mode.
            string[] modes = { "Negative Ion Mode", "Positive Ion Mode", "Mixed Ion Mode", "Unspecified Ion Mode" };
            string[] values = { "1", "2", "3", "7" };
            for (int i = 0; i < modes.Length; i++)
            {
                handler.onSetEvent(AbstractMSObjectEventHandler.SET_PREFERRED_ION_POLARITY, new[] { values[i] });
                Assert.Equal(modes[i], Encoding.UTF8.GetString(
                    handler.onGetEvent(GET_KEY_VALUE, new[] { "Selected Ion Polarity" })));
                // Exactly one misc-info entry after each of the four sets shows that a new
                // polarity replaces the old entry instead of adding another.
                byte[][] misc = handler.onMultipleGetEvent(GET_MISC_INFO, new string[0]);
                Assert.Single(misc);
                // The entry is the key and the mode joined by a tab.
                Assert.Equal("Selected Ion Polarity\t" + modes[i], Encoding.UTF8.GetString(misc[0]));
            }
            // A key that was never set answers an empty array and leaves the error code at 0.
            Assert.Empty(handler.onGetEvent(GET_KEY_VALUE, new[] { "Unknown" }));
            Assert.Equal(0, handler.getErrorCode());
        }

        [Fact]
        public void spectraAreWrittenByType()
        {
            DefaultSpectralSample sample = new DefaultSpectralSample(AbstractMSObjectEventHandler.MS_SCAN);
            sample.setMSSpectra(new Spectrum[] {
                new MassSpectrum(100.0, 0.5, new int[] { 1, 2 }, false),
                new ToFSpectrum(10.0, 2.0, new float[] { 1.5f }, false),
                new MassSpectrum(new double[] { 3.5, 4.5 }, new short[] { 7, 8 }, false) });

            BinaryReader compactedMass = new BinaryReader(new MemoryStream(sample.getMSSpectrumAt(0)));
            // A compacted mass spectrum is the type byte, an Int32 point count, the start and
            // interval doubles, then one Int32 per point: 1 + 4 + 16 + 8 = 29 bytes here.
            Assert.Equal(DefaultSpectralSample.COMPACTED_MASS, compactedMass.ReadByte());
            Assert.Equal(2, compactedMass.ReadInt32());
            Assert.Equal(new[] { 100.0, 0.5 }, new[] { compactedMass.ReadDouble(), compactedMass.ReadDouble() });
            Assert.Equal(new[] { 1, 2 }, new[] { compactedMass.ReadInt32(), compactedMass.ReadInt32() });
            // Position equal to Length proves nothing follows the last intensity.
            Assert.Equal(compactedMass.BaseStream.Length, compactedMass.BaseStream.Position);

            BinaryReader compactedTof = new BinaryReader(new MemoryStream(sample.getMSSpectrumAt(1)));
            // The time-of-flight form has the same header but stores 4-byte floats: 1 + 4 + 16 + 4
            // = 25 bytes.
            Assert.Equal(DefaultSpectralSample.COMPACTED_TOF, compactedTof.ReadByte());
            Assert.Equal(1, compactedTof.ReadInt32());
            Assert.Equal(new[] { 10.0, 2.0 }, new[] { compactedTof.ReadDouble(), compactedTof.ReadDouble() });
            Assert.Equal(1.5f, compactedTof.ReadSingle());
            Assert.Equal(compactedTof.BaseStream.Length, compactedTof.BaseStream.Position);

            BinaryReader full = new BinaryReader(new MemoryStream(sample.getMSSpectrumAt(2)));
            // The full form stores one double per mass and then 2-byte shorts, so two points take
            // 1 + 4 + 16 + 4 = 25 bytes.
            Assert.Equal(DefaultSpectralSample.FULL_MASS, full.ReadByte());
            Assert.Equal(2, full.ReadInt32());
            Assert.Equal(new[] { 3.5, 4.5 }, new[] { full.ReadDouble(), full.ReadDouble() });
            Assert.Equal(new short[] { 7, 8 }, new[] { full.ReadInt16(), full.ReadInt16() });
            Assert.Equal(full.BaseStream.Length, full.BaseStream.Position);
        }
    }
}
