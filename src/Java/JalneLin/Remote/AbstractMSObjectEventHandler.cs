/*
 * Maps numeric get and set commands from the remote server onto abstract data-reader operations
 * and turns their results into byte arrays through EventHandlerUtil. Subclasses supply file
 * opening, run metadata and spectral samples. Each handler call resets _errorCode, and the server
 * reads it through getErrorCode right after the call. A sequential or direct read stores its
 * sample in _currentSample, and later MS1, MS2, MS2-ion and MS2-time requests read from it, so a
 * read must come first. Null results are replaced by empty arrays flagged with NULL_ERR_CODE.
 */
using System;

namespace JalneLin.Remote
{
	public abstract class AbstractMSObjectEventHandler : AbstractObjectEventHandler
	{

		//error code constants

		protected const byte NULL_ERR_CODE = 101;

		//===MS Scan Constants
		public const byte MSMS_UNKNOWN = 255;
		/// <summary>
		/// These scan-type codes, together with MSMS_UNKNOWN above, are the values msScanType holds
		/// and the first byte readAttToBytes sends back.
		/// </summary>
		public const byte MS_OTHER = 0;
		public const byte MS_SCAN = 1;
		public const byte MSMS_MRM = 2;
		public const byte MSMS_PRODUCT_ION = 3;
		public const byte MSMS_PRECURSOR_ION = 4;
		public const byte MSMS_NEUTRAL_LOSS = 5;
		public const byte MSMS_NEUTRAL_GAIN = 6;
		public const byte MSMS_EVENT = 7;

		// ==========
		// Get event constants
		// ==========

		protected const byte BOTH_TYPE = 0;
		protected const byte MS_TYPE = 1;
		protected const byte MS_MS_TYPE = 2;

		/// <summary>
		/// Get command codes: GET_MISC_INFO, GET_MS1 and GET_MS2 are answered only by
		/// onMultipleGetEvent, and the others only by onGetEvent, so sending one to the wrong
		/// handler yields an empty reply with NULL_ERR_CODE.
		/// </summary>
		private const byte GET_START_TIME = 0;
		private const byte GET_RUN_TIME = 1;
		private const byte GET_SAMPLING_RATE = 2;
		private const byte GET_NUM_OF_SAMPLES = 3;
		private const byte GET_NUM_OF_SPECTRA = 4;
		private const byte GET_SCAN_ACQUISITION_TIME = 5;
		private const byte GET_MISC_INFO = 6;
		private const byte GET_HAS_SCAN_ACQUISITION_TIME = 7;
		private const byte GET_HAS_PROFILE_DATA = 8;
		private const byte GET_CALIBRATION_COEFFICIENTS = 9;
		private const byte GET_KEY_VALUE = 10;
		private const byte GET_HAS_CALIBRATION_DATA = 11;
		public const byte GET_ION_POLARITY = 12;
		private const byte GET_SEQ_READ = 20;
		private const byte GET_DIRECT_READ = 21;
		private const byte GET_MS1 = 22;
		private const byte GET_MS2 = 23;
		private const byte GET_MS2ION = 24;
		private const byte GET_MS2_SCAN_ACQUISITION_TIME = 25;
		private const byte GET_MS_SCAN_LEVEL = 26;

		/// <summary>
		/// Storage codes arrive as the text argument of SET_STORAGE_TYPE and are passed to
		/// setPreferredStorage.
		/// </summary>
		public const byte PEAK_STORAGE = 0;
		public const byte PROFILE_STORAGE = 1;

		/// <summary>
		/// Polarity codes are returned by getIonPolarity as a one-byte reply and received by
		/// setPreferredIonPolarity.
		/// </summary>
		public const byte UNSPECIFIED_POLARITY = 0;
		public const byte NEGATIVE_POLARITY = 1;
		public const byte POSITIVE_POLARITY = 2;
		public const byte MIXED_POLARITY = 3;

		// ==========
		// Set event constants
		// ==========
		public const byte SET_OPEN_READER = 0;
		/// <summary>
		/// Set command codes for onSetEvent; any value they need is read from args[0].
		/// </summary>
		public const byte SET_CLOSE_READER = 1;
		public const byte SET_STORAGE_TYPE = 2;
		public const byte SET_PREFERRED_ION_POLARITY = 3;

		/// <summary>
		/// Reset to SUCCESS at the start of every handler call, so it reflects only the most recent
		/// command.
		/// </summary>
		protected byte _errorCode;
		/// <summary>
		/// Stays null until GET_SEQ_READ or GET_DIRECT_READ runs, and becomes null again if the
		/// reader returns no sample.
		/// </summary>
		protected AbstractSpectralSample _currentSample = null;

		// callback overrides

		public override byte[] onGetEvent(byte command, String[] args)
		{

			byte[] res = null;
			_errorCode = SUCCESS;

			switch (command)
			{
				case GET_START_TIME:
					res = EventHandlerUtil.doubleToBytes(getStartTime());
					break;
				case GET_RUN_TIME:
					res = EventHandlerUtil.doubleToBytes(getRunTime());
					break;
				case GET_SAMPLING_RATE:
					res = EventHandlerUtil.doubleToBytes(getSamplingRate());
					break;
				case GET_NUM_OF_SAMPLES:
					res = EventHandlerUtil.intToBytes(getNumberOfSamples());
					break;
				case GET_NUM_OF_SPECTRA:
					res = EventHandlerUtil.intToBytes(getNumberOfSpectra());
					break;
				case GET_SCAN_ACQUISITION_TIME:
					res = EventHandlerUtil.doubleArrayToBytes(getScanAcquisitionTime());
					break;
				case GET_KEY_VALUE:
					// The key is args[0]; a call without arguments throws
					// IndexOutOfRangeException.
					res = EventHandlerUtil.stringToBytes(getKeyValue(args[0]));
					break;
				case GET_SEQ_READ:
					// The sample is kept for later MS1, MS2 and MS2-ion requests, and only its
					// 9-byte summary is returned now; a null sample becomes a null result and so
					// an error reply.
					_currentSample = getReadSequential();
					res = readAttToBytes(_currentSample);
					break;
				case GET_DIRECT_READ:
					// The index comes from args[0] as decimal text, and int.Parse throws on text
					// that is not a number.
					_currentSample = getReadDirect(int.Parse(args[0]));
					res = readAttToBytes(_currentSample);
					break;
				case GET_MS2ION:
					// Reads the sample stored by the last sequential or direct read.
					res = EventHandlerUtil.doubleArrayToBytes(_currentSample.getMS2Ions());
					break;
				case GET_MS2_SCAN_ACQUISITION_TIME:
					res = EventHandlerUtil.doubleArrayToBytes(_currentSample.getMS2ScanAcquisitionTime());
					break;
				case GET_MS_SCAN_LEVEL:
					// Single-byte replies: scan level and polarity are sent as-is, and boolean
					// queries are sent as 1 for true and 0 for false.
					byte msScanLevel = getMSScanLevel();
					res = new byte[1];
					res[0] = msScanLevel;
					break;
				case GET_HAS_SCAN_ACQUISITION_TIME:
					byte hasSAT = (getHasScanAcquisitionTime()) ? (byte)1 : (byte)0;
					res = new byte[1];
					res[0] = hasSAT;
					break;
				case GET_HAS_PROFILE_DATA:
					byte hasProfileData = (getHasProfileData()) ? (byte)1 : (byte)0;
					res = new byte[1];
					res[0] = hasProfileData;
					break;
				case GET_CALIBRATION_COEFFICIENTS:
					res = EventHandlerUtil.doubleArrayToBytes(getCalibrationCoefficients());
					break;
				case GET_HAS_CALIBRATION_DATA:
					byte hasCalibData = (getHasCalibrationData()) ? (byte)1 : (byte)0;
					res = new byte[1];
					res[0] = hasCalibData;
					break;
				case GET_ION_POLARITY:
					byte type = getIonPolarity();
					res = new byte[1];
					res[0] = type;
					break;
			}
			// Both unknown commands and producers that return null end here, so the client gets a
			// zero-length payload with error 101.
			if (res == null)
			{
				res = new byte[0];
				_errorCode = AbstractMSObjectEventHandler.NULL_ERR_CODE;
			}
			return res;
		}

		public override void onSetEvent(byte command, String[] args)
		{
			this._errorCode = SUCCESS;

			switch (command)
			{
				case SET_OPEN_READER:
					setOpenReader(args[0]);
					break;
				case SET_CLOSE_READER:
					setCloseReader();
					break;
				case SET_STORAGE_TYPE:
					// byte.Parse accepts only decimal text from 0 to 255 and throws on anything
					// else.
					setPreferredStorage(byte.Parse(args[0]));
					break;
				case SET_PREFERRED_ION_POLARITY:
					setPreferredIonPolarity(byte.Parse(args[0]));
					break;
			}
		}

		protected abstract void setOpenReader(String file);

		protected abstract void setCloseReader();

		protected abstract void setPreferredStorage(byte type);

		protected abstract void setPreferredIonPolarity(byte type);

		protected abstract double getStartTime();

		protected abstract double getRunTime();

		protected abstract double getSamplingRate();

		protected abstract int getNumberOfSamples();

		protected abstract int getNumberOfSpectra();

		protected abstract bool getHasScanAcquisitionTime();

		protected abstract bool getHasProfileData();

		protected abstract bool getHasCalibrationData();

		protected abstract double[] getCalibrationCoefficients();

		protected abstract double[] getScanAcquisitionTime();

		protected abstract String getKeyValue(String key);

		protected abstract byte getMSScanLevel();

		protected abstract String[] getMiscInfo();

		protected abstract byte getIonPolarity();

		/*
		 * Gets the ms spectra and attributes of the sample read sequentially
		 */
		protected abstract AbstractSpectralSample getReadSequential();

		/*
		 * Gets the ms spectra and attributes of the sample at the specified index
		 */
		protected abstract AbstractSpectralSample getReadDirect(int index);

		public override byte[][] onMultipleGetEvent(byte command, String[] args)
		{
			byte[][] res = null;
			this._errorCode = SUCCESS;
			switch (command)
			{
				case GET_MS1:
					// Each MS1 spectrum is encoded by the sample itself, so the reply holds one
					// framed array per spectrum.
					int size = _currentSample.getMS1Size();
					res = new byte[size][];
					for (int i = 0; i < size; i++)
					{
						res[i] = _currentSample.getMSSpectrumAt(i);
					}
					break;
				case GET_MS2:
					int size2 = _currentSample.getMS2Size();
					res = new byte[size2][];
					for (int i = 0; i < size2; i++)
					{
						res[i] = _currentSample.getMS2SpectrumAt(i);
					}
					break;
				case GET_MISC_INFO:
					// Each string is sent as one array, so four strings give four arrays.
					String[] miscData = getMiscInfo();
					res = new byte[miscData.Length][];
					for (int i = 0; i < miscData.Length; i++)
					{
						res[i] = EventHandlerUtil.stringToBytes(miscData[i]);
					}
					break;
			}
			if (res == null)
			{
				res = new byte[0][];
				_errorCode = AbstractMSObjectEventHandler.NULL_ERR_CODE;
			}
			else
			{
				// A single null element discards the whole reply; for example, three spectra with
				// the second one null give an empty result and error 101.
				for (int i = 0; i < res.Length; i++)
				{
					if (res[i] == null)
					{
						res = new byte[0][];
						_errorCode = AbstractMSObjectEventHandler.NULL_ERR_CODE;
						break;
					}
				}
			}
			return res;
		}

		public override byte getErrorCode()
		{
			return _errorCode;
		}

		/// <summary>
		/// Packs a sample summary into nine bytes: the scan-type byte, then the MS1 count and the
		/// MS2 count as four-byte ints. A null sample returns null so the caller can flag the
		/// error.
		/// </summary>
		protected byte[] readAttToBytes(AbstractSpectralSample ss)
		{
			if (ss == null)
			{
				return null;
			}
			byte[] ret = new byte[1 + 4 + 4];
			int index = 0;
			ret[index++] = ss.msScanType;

			byte[] tmp = EventHandlerUtil.intToBytes(ss.getMS1Size());
			for (int i = 0; i < tmp.Length; i++)
				ret[index++] = tmp[i];

			tmp = EventHandlerUtil.intToBytes(ss.getMS2Size());
			for (int i = 0; i < tmp.Length; i++)
				ret[index++] = tmp[i];
			return ret;
		}
	}
}
