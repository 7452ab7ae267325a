/*
 * Answers the metadata getters of AbstractMSObjectEventHandler from protected fields, so a
 * concrete subclass only has to load its values into those fields. Setting the preferred ion
 * polarity also writes a readable label into _miscInfo under POLARITY_KEY. That map is what
 * getKeyValue and getMiscInfo report. reset puts most fields back to their starting values and
 * empties the map, so the polarity label disappears until setPreferredIonPolarity runs again.
 */
using System;
using System.Collections.Generic; // for Dictionary

namespace JalneLin.Remote
{
    #region DefaultMSObjectEventHandler
    /// <summary>
    /// An implementation of <code>AbstractMSObjectEventHandler</code> whose
    /// get methods return the values held in the protected fields.
    /// </summary>
    public abstract class DefaultMSObjectEventHandler : AbstractMSObjectEventHandler
    {
        /// <summary>
        /// Subclass should initialize these values.
        /// </summary>
        protected double _startTime = Double.NaN;
        /// <summary>
        /// NaN marks the time and rate values as unknown until a subclass assigns them, and reset
        /// restores NaN.
        /// </summary>
        protected double _runTime = Double.NaN;
        protected double _samplingRate = Double.NaN;
        protected double[] _scanAcquisitionTimes;
        protected int _sampleCount;
        protected int _spectraCount;
        protected byte _preferredStorage;
        protected byte _preferredIonPolarity;
        protected double[] _calibrationCoefficients;
        protected bool _isProfileAvailable;
        protected byte _msScanLevel = 1; //default is MS Type 1
        protected byte _polarity = UNSPECIFIED_POLARITY; //default is no polarity specified
        /// <summary>
        /// Holds free-form key/value pairs that getKeyValue reads and getMiscInfo lists.
        /// setPreferredIonPolarity keeps one entry here under POLARITY_KEY.
        /// </summary>
        protected Dictionary<string, string> _miscInfo = new Dictionary<string, string>();

        protected const string POLARITY_KEY = "Selected Ion Polarity";

        public DefaultMSObjectEventHandler()
        {
        }

        protected override void setPreferredStorage(byte type)
        {
            _preferredStorage = type;
        }

        protected override void setPreferredIonPolarity(byte type)
        {
            _preferredIonPolarity = type;

            // Maps the polarity byte to a label. Any value other than the three named constants,
            // UNSPECIFIED_POLARITY included, becomes "Unspecified Ion Mode".
            string polarity = "";
            if (_preferredIonPolarity == NEGATIVE_POLARITY)
            {
                polarity = "Negative Ion Mode";
            }
            else if (_preferredIonPolarity == POSITIVE_POLARITY)
            {
                polarity = "Positive Ion Mode";
            }
            else if (_preferredIonPolarity == MIXED_POLARITY)
            {
                polarity = "Mixed Ion Mode";
            }
            else
            {
                polarity = "Unspecified Ion Mode";
            }

            // Dictionary.Add throws when the key already exists, so the old label is removed
            // first. A second call therefore replaces the label rather than failing.
            if (_miscInfo.ContainsKey(POLARITY_KEY))
            {
                _miscInfo.Remove(POLARITY_KEY);
            }

            _miscInfo.Add(POLARITY_KEY, polarity);
        }

        protected override double getStartTime()
        {
            return _startTime;
        }

        protected override double getRunTime()
        {
            return _runTime;
        }

        protected override double getSamplingRate()
        {
            return _samplingRate;
        }

        protected override int getNumberOfSamples()
        {
            return _sampleCount;
        }

        protected override int getNumberOfSpectra()
        {
            return _spectraCount;
        }

        protected override double[] getScanAcquisitionTime()
        {
            return _scanAcquisitionTimes;
        }

        protected override bool getHasScanAcquisitionTime()
        {
            // Goes through the getter rather than the field, so a subclass that overrides
            // getScanAcquisitionTime also changes this answer.
            return !(getScanAcquisitionTime() == null);
        }

        protected override bool getHasProfileData()
        {
            return _isProfileAvailable;
        }

        protected override bool getHasCalibrationData()
        {
            return !(getCalibrationCoefficients() == null);
        }

        protected override double[] getCalibrationCoefficients()
        {
            return _calibrationCoefficients;
        }

        protected override String getKeyValue(String key)
        {
            // The indexer throws for a missing or null key, and the catch turns either case into
            // an empty string.
            try
            {
                return _miscInfo[key];
            }
            catch (Exception)
            { //key is not available
            }

            return "";
        }

        protected override byte getMSScanLevel()
        {
            return _msScanLevel;
        }

        protected override byte getIonPolarity()
        {
            return _polarity;
        }

        protected override String[] getMiscInfo()
        {
            int mapSize = _miscInfo.Count;
            String[] info = new String[mapSize];
            int i = 0;
            foreach (KeyValuePair<string, string> pair in _miscInfo)
            {
                // Each entry becomes the key, a tab, then the value, e.g. "Selected Ion Polarity",
                // a tab, "Negative Ion Mode". The order follows the dictionary's enumeration.
                info[i++] = pair.Key.ToString() + "\t" + pair.Value.ToString();
            }
            return info;
        }


        /// <summary>
        /// Restores defaults for reuse and sets preferred storage to PEAK_STORAGE. _polarity and
        /// _preferredIonPolarity are left as they were.
        /// </summary>
        protected virtual void reset()
        {
            _startTime = Double.NaN;
            _runTime = Double.NaN;
            _samplingRate = Double.NaN;
            _sampleCount = 0;
            _spectraCount = 0;
            _scanAcquisitionTimes = null;
            // This is an empty array rather than null, so after reset getHasCalibrationData
            // reports true with zero coefficients.
            _calibrationCoefficients = new double[0];
            _isProfileAvailable = false;
            _msScanLevel = 1;
            _preferredStorage = PEAK_STORAGE;
            _miscInfo.Clear();
        }
    }
    #endregion
}
