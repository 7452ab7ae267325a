using System;
using System.IO; //for StringWriter
using System.Xml.Serialization; //for XMLSerializer

namespace JalneLin.Remote
{
	#region AbstractPluginDataIO
	/// <summary>
	/// An abstract implementation of <code>AbstractMSObjectEventHandler</code>
	/// This class is used with plugin devices.  In particular,
	/// it has the capability to provide a list of available devices and
	/// to select which device should be the provider of mass spectral
	/// data.
	/// 
	/// Subclasses must implement the following methods:
	/// getDeviceInfo()
	/// getSingleChannelArray()
	/// setSelectedDevice(String deviceId);
	/// </summary>
	public abstract class AbstractPluginDataIO : AbstractMSObjectEventHandler
	{
		//additional commands
		public const byte MULTI_CHANNEL_SOURCE_TYPE = 0;
		public const byte SINGLE_CHANNEL_SOURCE_TYPE = 1;
		public const byte SET_ALTERNATE_DEVICE = 101;
		public const byte GET_DEVICE_INFO = 103;
		public const byte GET_SINGLE_CHANNEL_ARRAY = 102;

		#region abstract methods to be implemented by subclasses
		protected abstract DeviceInfo getDeviceInfo();

		protected abstract double[] getSingleChannelArray();

		protected abstract void setSelectedDevice(String deviceId);
		#endregion

		#region overrided methods in <code>AbstractMSObjectEventHandler>

		/// <summary>
		/// Handles the plugin-only get commands and passes the rest to the base. A null result from
		/// any branch becomes an empty array with NULL_ERR_CODE, so callers never receive null.
		/// </summary>
		public override byte[] onGetEvent(byte command, String[] args)
		{
			byte[] ret = null;
			// Reset first so that an error code from an earlier command does not carry over into
			// this one.
			_errorCode = SUCCESS;
			switch (command)
			{                    
				case GET_DEVICE_INFO:
					DeviceInfo deviceInfo = getDeviceInfo();
					if (deviceInfo == null)
					{
						// No device info is sent as an empty payload but still reports SUCCESS,
						// unlike a null result.
						ret = EventHandlerUtil.stringToBytes("");
					}
					else
					{
						XmlSerializer s = new XmlSerializer(typeof(DeviceInfo));
						StringWriter w = new StringWriter();
						s.Serialize(w, deviceInfo);
						ret = EventHandlerUtil.stringToBytes(w.ToString());
					}
					break;
				case GET_SINGLE_CHANNEL_ARRAY:
					// Each value takes 8 bytes. A null array from the subclass becomes a null
					// result, which is reported as NULL_ERR_CODE below.
					ret = EventHandlerUtil.doubleArrayToBytes(getSingleChannelArray());
					break;
				default:
					ret = base.onGetEvent(command, args);
					break;
			}

			if(ret == null)
			{
				ret = new byte[0];
				_errorCode = NULL_ERR_CODE;
			}
			return ret;
		}

		public override void onSetEvent(byte command, String[] args)
		{
			_errorCode = SUCCESS;
			switch (command)
			{
				case SET_ALTERNATE_DEVICE:
					// args must hold at least one element. Otherwise this throws rather than
					// setting an error code.
					String deviceId = args[0];
					setSelectedDevice(deviceId);
					break;
				default:
					base.onSetEvent(command, args);
					break;
			}
		}

		#endregion
    }
	#endregion
}
