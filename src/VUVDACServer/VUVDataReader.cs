/*
 * Reads VUV absorbance files through VUV_Plugin and turns each scan into a DefaultSpectralSample
 * holding one compacted MassSpectrum whose axis is wavelength. open must be called first; it loads
 * the retention times from which start time, run time and sampling rate are derived. The step size
 * drives both absorbance reads and the wavelength grid. The grid's start and interval are cached
 * on first use and cleared on open and on a step-size change. Device info lists the full spectrum
 * plus one entry per filter, and setSelectedDevice chooses which one getSingleChannelArray
 * returns.
 */
using System;
using System.IO;
using VUV_Plugin;

using JalneLin.Remote;

namespace VUVDACServer
{

    public partial class VUVDataReader
    {
        /// <summary>
        /// Identifier of the full-spectrum device; getSingleChannelArray sums every wavelength when
        /// this is selected.
        /// </summary>
        private static string FULL_MS_DEVICE_ID = "fullms";
        private VUV_Plugin.VUV_Plugin _dataAccess;

        private int _sampleCount;
        /// <summary>
        /// Passed to every absorbance and wavelength query, so it sets how many wavelength points
        /// each scan returns.
        /// </summary>
        private float _stepSizeSetting;
        private string _selectedFilter = FULL_MS_DEVICE_ID;

        //Sample Info
        private double _startTime;
        private double _runTime;
        private double _samplingRate;

        private double[] _sampleRetentionTime;
        public int NumberOfSamples {
            get { return _sampleCount; }
        }
        public double StartTime
        {
            get { return _startTime; }
        }
        public double RunTime
        {
            get { return _runTime; }
        }
        public double SamplingRate
        {
            get { return _samplingRate; }
        }
        public double[] ScanAcquisitionTime
        {
            get { return _sampleRetentionTime; }
        }

        /// <summary>
        /// NaN means the wavelength grid has not been read yet for the current file and step size.
        /// </summary>
        private double _firstWavelength = double.NaN;
        private double _wavelengthInterval = double.NaN;

        public VUVDataReader()
        {
            _dataAccess = null;
        }

        /// <summary>
        /// Library failures while opening are rethrown as IOException with the original as inner
        /// exception, and the header is read only after a successful open.
        /// </summary>
        public void open(String fileName)
        {
            try
            {
                VUV.Open_File(fileName, ref _dataAccess);
            }
            catch (Exception e)
            {
                throw new IOException("Error Opening File", e);
            }
            readHeader();
        }

        public void close()
        {
            if (_dataAccess != null)
            {
                VUV.Close_File(_dataAccess);
                _dataAccess = null;
            }
        }

        /// <summary>
        /// Returns null for a negative index, an index past the last scan or a zero size. Otherwise
        /// it reads a block of scans as one [scan, wavelength] matrix and wraps each row in its own
        /// sample.
        /// </summary>
        public AbstractSpectralSample[] getSamplesStartingAtIndex(int index, uint size)
        {
            //boundary checks
            if (index < 0 || index >= _sampleCount || size == 0)
                return null;

            // Clamps the request to the remaining scans; with 10 scans, index 8 and size 5, the
            // size becomes 2 and scans 8 and 9 are read.
            if (index + size >= _sampleCount)
                size = Convert.ToUInt32(_sampleCount - index);

            try
            {

                DefaultSpectralSample[] ret = new DefaultSpectralSample[size];
                float[,] values = null;

                VUV.Get_ABS_From_Scan_Number_2D(_dataAccess,
                    Convert.ToUInt32(index), _stepSizeSetting, size, ref values);

                for (int i = 0; i < size; i++)
                {
                    int wavelengthCount = values.GetLength(1);
                    float[] tmpValues = new float[wavelengthCount];
                    for (int j = 0; j < wavelengthCount; j++)
                    {
                        tmpValues[j] = values[i, j];
                    }
                    ret[i] = createSampleObj(tmpValues);
                }
                return ret;
            }
            catch (Exception e)
            {
                throw new IOException("Error Reading Intensities At Index", e);
            }
        }

        public void setSelectedDevice(String deviceId)
        {
            _selectedFilter = deviceId;
        }

        public DeviceInfo getDeviceInfo()
        {
            string tmp; // tmp is a single string seperated by tabs

            VUV.Get_Filter_Names_Str(_dataAccess, out tmp);
            
            // names is a array containing the filter names
            String[] names = tmp.Split('\t');
            // One slot more than the filter names, for the full-spectrum entry placed first.
            Device[] devices = new Device[names.Length + 1];

            int count = 0;

            Device tmpDevice = new Device();
            tmpDevice.name = "Full MS";
            tmpDevice.identifier = FULL_MS_DEVICE_ID;
            tmpDevice.sourceType = AbstractPluginDataIO.MULTI_CHANNEL_SOURCE_TYPE;

            devices[count++] = tmpDevice;

            foreach (String n in names)
            {
                tmpDevice = new Device();
                tmpDevice.name = n;
                tmpDevice.identifier = n;
                tmpDevice.sourceType = AbstractPluginDataIO.SINGLE_CHANNEL_SOURCE_TYPE;

                devices[count++] = tmpDevice;
            }

            DeviceInfo ret = new DeviceInfo();
            ret.devices = devices;

            return ret;
        }


        /// <summary>
        /// Clearing the cached grid forces the next sample to fetch wavelengths for the new step
        /// size.
        /// </summary>
        public void setStepSize(float stepSize)
        {
            _stepSizeSetting = stepSize;
            _firstWavelength = double.NaN;
            _wavelengthInterval = double.NaN;
        }

        /// <summary>
        /// Start time is the first retention time and run time is the span to the last one; an
        /// empty time array throws at index 0.
        /// </summary>
        private void readHeader()
        {
            VUV.Get_Retention_Times(_dataAccess, ref _sampleRetentionTime);
            _sampleCount = _sampleRetentionTime.Length;
            _startTime = _sampleRetentionTime[0];
            _runTime = _sampleRetentionTime[_sampleCount - 1] - _startTime;
            // Number of intervals divided by run time; 11 times from 0 to 5 give 10 / 5 = 2, and a
            // single scan gives 0 / 0 = NaN.
            _samplingRate = (_sampleCount - 1) / _runTime;

            // a newly opened file gets its own wavelength axis
            _firstWavelength = double.NaN;
            _wavelengthInterval = double.NaN;
        }

        private DefaultSpectralSample createSampleObj(float[] values)
        {
            // The grid is fetched once and treated as evenly spaced from its first two points;
            // wavelengths 125 and 125.5 give start 125 and interval 0.5.
            if (double.IsNaN(_firstWavelength) || double.IsNaN(_wavelengthInterval))
            {
                float[] wavelengths = null;
                VUV.Get_Wavelengths(_dataAccess, _stepSizeSetting, ref wavelengths);
                _firstWavelength = wavelengths[0];
                _wavelengthInterval = wavelengths[1] - wavelengths[0];
            }

            // the wavelength stands in the m/z axis
            DefaultSpectralSample sample = new DefaultSpectralSample(AbstractMSObjectEventHandler.MS_SCAN);
            // direct is true, so the spectrum keeps the row array built by the caller without
            // copying it.
            sample.setMSSpectra(new Spectrum[] {
                new MassSpectrum(_firstWavelength, _wavelengthInterval, values, true) });
            return sample;
        }

        /// <summary>
        /// Returns null when the index is out of range, as getSamplesStartingAtIndex does.
        /// </summary>
        public AbstractSpectralSample getSpectralSampleAtIndex(int index)
        {
            AbstractSpectralSample[] samples = getSamplesStartingAtIndex(index, 1);
            return (samples == null) ? null : samples[0];
        }

        //returns the summed intensity at each scan point, or the selected filter's values
        public double[] getSingleChannelArray()
        {
            double[] ret = new double[_sampleCount];
            // Any identifier other than the full-spectrum one is passed as a filter name to the
            // library.
            if (_selectedFilter == FULL_MS_DEVICE_ID)
            {
                float[,] values = null;
                VUV.Get_ABS_From_Scan_Number_2D(_dataAccess, 0, _stepSizeSetting,
                    Convert.ToUInt32(_sampleCount), ref values);
                for (int i = 0; i < _sampleCount; i++)
                {
                    for (int j = 0; j < values.GetLength(1); j++)
                    {
                        ret[i] += values[i, j];
                    }
                }
            }
            else
            {
                float[] values = null;
                VUV.Get_Filter_ABS(_dataAccess, _selectedFilter, ref values);
                // Array.Copy widens the float values to double and copies exactly _sampleCount of
                // them.
                Array.Copy(values, ret, _sampleCount);
            }
            return ret;
        }
    }
}
