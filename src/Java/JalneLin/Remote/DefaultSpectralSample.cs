/*
 * Stores a sample's spectra and MS2 data in public arrays and serializes any single spectrum into
 * a type-tagged byte array for the remote protocol.
 */
namespace JalneLin.Remote
{
    public class DefaultSpectralSample:AbstractSpectralSample
    {
        /// <summary>
        /// Every array starts empty, so the sizes read 0 and the getters return empty arrays until
        /// the setters replace them. The setters store the given arrays themselves.
        /// </summary>
        public Spectrum[] msSpectra = new MassSpectrum[0];
        public Spectrum[] ms2Spectra = new MassSpectrum[0];
        public double[] ms2Ions = new double[0];
        public double[] ms2ScanTimes = new double[0];
        public const byte FULL_MASS = 0;
        public const byte COMPACTED_TOF = 1;
        public const byte COMPACTED_MASS = 2;

        public DefaultSpectralSample(byte scanType)
        {
            this.msScanType = scanType;
        }

        public override double[] getMS2Ions()
        {
            return ms2Ions;
        }

        public void setMS2Ions(double[] ms2Ions)
        {
            this.ms2Ions = ms2Ions;
        }

        public override int getMS1Size()
        {
            return msSpectra.Length;
        }

        public override byte[] getMSSpectrumAt(int index)
        {
            return msToBytes(msSpectra[index]);
        }

        public void setMSSpectra(Spectrum[] spectra)
        {
            msSpectra = spectra;
        }

        public override int getMS2Size()
        {
            return ms2Spectra.Length;
        }

        public override byte[] getMS2SpectrumAt(int index)
        {
            return msToBytes(ms2Spectra[index]);
        }

        public void setMS2Spectra(Spectrum[] spectra)
        {
            ms2Spectra = spectra;
        }

        public override double[] getMS2ScanAcquisitionTime()
        {

            return ms2ScanTimes;
        }

        public void setMS2ScanAcquisitionTime(double[] times)
        {
            ms2ScanTimes = times;
        }

        /// <summary>
        /// Builds a buffer of one type byte, a four-byte point count and the spectrum body. For
        /// example, a compacted MassSpectrum with 100 float intensities gives 16 + 400 = 416 body
        /// bytes, so the buffer is 421 bytes long.
        /// </summary>
        protected byte[] msToBytes(Spectrum spectra)
        {
            int length = 1 + 4 + spectra.spectrumSizeInBytes();
            int size = spectra.size();

            // check which type this is
            byte type;
            // An axis held as start and interval marks a compacted spectrum; a spectrum of any
            // other kind, or one with an explicit axis, is tagged FULL_MASS.
            if ((spectra is MassSpectrum) && ((MassSpectrum) spectra).isCompacted())
                type = COMPACTED_MASS;
            else if ((spectra is ToFSpectrum) && ((ToFSpectrum) spectra).isCompacted())
                type = COMPACTED_TOF;
            else
                type = FULL_MASS;

            byte[] ret = new byte[length];
            int index = 0;

            // fill in the data
            ret[index++] = type;
            byte[] sizeBytes = EventHandlerUtil.intToBytes(size);
            for (int i = 0; i < sizeBytes.Length; i++) ret[index++] = sizeBytes[i];
            // The body starts right after the five header bytes and fills exactly
            // spectrumSizeInBytes bytes.
            spectra.writeSpectrumAsBytes(index, ret);

            return ret;
        }
    }
}
