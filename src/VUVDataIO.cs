/*
 * Serves spectral data from a VUVDACServer.VUVDataReader through the plugin event interface.
 * Opening a file opens the reader and caches its metadata, and closing clears that cache. The
 * metadata getters, however, read the reader directly. Sequential reads fetch samples in blocks of
 * BUFFER_SIZE and hand them out one per call, while direct reads ask the reader for each index.
 * Profile, calibration, polarity and misc-info queries return fixed values.
 */
using System;
using System.Globalization;

namespace JalneLin.Remote
{
    #region VUVDataIO
    public class VUVDataIO : AbstractPluginDataIO
    {
        /// <summary>
        /// Event id for setting a new wavelength step size.
        /// It is an error to set the step size to a value 
        /// that is less than or equal to zero.
        /// </summary>
        public const byte SET_WAVELENGTH_STEPSIZE = 110;

        /// <summary>
        /// Set as _errorCode when the step-size argument cannot be parsed.
        /// </summary>
        protected const byte INVALID_PARAM_ERR_CODE = 110;

        //used for sequential retrieval
        private int _samplePosition = 0;
        private const int BUFFER_SIZE = 50;
        /// <summary>
        /// One reader is created per instance and reused across every open and close.
        /// </summary>
        private VUVDACServer.VUVDataReader _reader = new VUVDACServer.VUVDataReader();

        /// <summary>
        /// initialize fills these cached values and reset clears them. The getters below do not
        /// read these fields.
        /// </summary>
        private double _startTime = double.NaN;
        private double _runTime = double.NaN;
        private double _samplingRate = double.NaN;
        private double[] _scanAcquisitionTimes;
        private int _sampleCount;
        private int _spectraCount;

        //reading buffer
        AbstractSpectralSample[] _buffer = null;

        protected override void setOpenReader(String file)
        {
            _reader.open(file);
            initialize();
        }

        protected override void setCloseReader()
        {
            _reader.close();
            reset();
        }

        private void initialize()
        {
            _samplePosition = 0;
            _buffer = null;
            _startTime = _reader.StartTime;
            _runTime = _reader.RunTime;
            _samplingRate = _reader.SamplingRate;
            _sampleCount = _reader.NumberOfSamples;
            // The spectra count is taken from NumberOfSamples, as getNumberOfSpectra also does.
            _spectraCount = _reader.NumberOfSamples;
            _scanAcquisitionTimes = _reader.ScanAcquisitionTime;
        }

        /// <summary>
        /// resets to default member variable values
        /// </summary>
        protected void reset()
        {
            _startTime = Double.NaN;
            _runTime = Double.NaN;
            _samplingRate = Double.NaN;
            _sampleCount = 0;
            _spectraCount = 0;
            _scanAcquisitionTimes = null;
            _samplePosition = 0;
            _buffer = null;
        }

        protected override DeviceInfo getDeviceInfo()
        {
            return _reader.getDeviceInfo();
        }


        /// <summary>
        /// allow step size to be changed
        /// </summary>
        /// <param name="command">command id to change</param>
        /// <param name="args">arguments</param>
        public override void onSetEvent(byte command, String[] args)
        {
            _errorCode = SUCCESS;
            switch (command)
            {
                case SET_WAVELENGTH_STEPSIZE:
                    float step = 0f;
                    try
                    {
                        // The invariant culture makes "0.5" parse the same under every locale. A
                        // missing, null or malformed argument throws and is caught below.
                        step = float.Parse(args[0], CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        _errorCode = INVALID_PARAM_ERR_CODE;
                        step = 0f;
                    }
                    // This line is also reached when parsing fails; in that case the reader gets 0
                    // while _errorCode stays INVALID_PARAM_ERR_CODE.
                    _reader.setStepSize(step);
                    break;
                default:
                    base.onSetEvent(command, args);
                    break;
            }
        }

        protected override void setSelectedDevice(String deviceId)
        {
            _reader.setSelectedDevice(deviceId);
        }

        //returns the summed intensity at each scan point
        protected override double[] getSingleChannelArray()
        {
            return _reader.getSingleChannelArray();
        }


        /// <summary>
        /// Hands out samples one per call from a block of up to BUFFER_SIZE that is fetched at each
        /// multiple of 50. For example, positions 0 to 49 come from one fetch. If that fetch
        /// returned only 20 samples, the buffer is cleared after index 19, and positions 20 to 49
        /// return null with NULL_ERR_CODE until position 50 fetches again.
        /// </summary>
        protected override AbstractSpectralSample getReadSequential()
        {
            //fill buffer
            int index = _samplePosition % BUFFER_SIZE;
            // Only a position on a block boundary triggers a fetch, so a sequence must start at
            // position 0, which initialize and reset both set.
            if (index == 0)
            {
                _buffer = _reader.getSamplesStartingAtIndex(_samplePosition,
                    BUFFER_SIZE);
            }

            AbstractSpectralSample sample = null;
            if (_buffer != null)
            {
                sample = _buffer[index];
                if (index >= _buffer.Length - 1) _buffer = null;
            }

            if (sample == null)
            {
                _errorCode = NULL_ERR_CODE;
            }

            // Advances even when no sample was returned, so later positions stay aligned with
            // reader indices.
            _samplePosition++;
            return sample;
        }

        protected override AbstractSpectralSample getReadDirect(int index)
        {
            // Reads one sample from the reader and leaves the sequential buffer and position
            // untouched.
            AbstractSpectralSample sample = _reader.
                getSpectralSampleAtIndex(index);

            if (sample == null)
            {
                _errorCode = NULL_ERR_CODE;
            }

            return sample;
        }

        /// <summary>
        /// Storage and polarity preferences are accepted but ignored.
        /// </summary>
        protected override void setPreferredStorage(byte type)
        { //unused
        }

        protected override void setPreferredIonPolarity(byte type)
        { //unused
        }

        /// <summary>
        /// Read live from the reader rather than from the cached fields.
        /// </summary>
        protected override double getStartTime()
        {
            return _reader.StartTime;
        }

        protected override double getRunTime()
        {
            return _reader.RunTime;
        }

        protected override double getSamplingRate()
        {
            return _reader.SamplingRate;
        }

        protected override int getNumberOfSamples()
        {
            return _reader.NumberOfSamples;
        }

        protected override int getNumberOfSpectra()
        {
            return _reader.NumberOfSamples;
        }

        protected override bool getHasScanAcquisitionTime()
        {
            return !(_reader.ScanAcquisitionTime == null);
        }

        /// <summary>
        /// No profile data, calibration, key values or misc info are offered. The scan level is
        /// fixed at 1 and the polarity is unspecified.
        /// </summary>
        protected override bool getHasProfileData()
        {
            return false;
        }

        protected override bool getHasCalibrationData()
        {
            return false;
        }

        protected override double[] getCalibrationCoefficients()
        {
            return null;
        }

        protected override double[] getScanAcquisitionTime()
        {
            return _reader.ScanAcquisitionTime;
        }

        protected override String getKeyValue(String key)
        {
            return String.Empty;
        }

        protected override byte getMSScanLevel()
        {
            return 1;
        }

        protected override String[] getMiscInfo()
        {
            return new string[0];
        }

        protected override byte getIonPolarity()
        {
            return UNSPECIFIED_POLARITY;
        }
    }
    #endregion
}
