using System;

namespace JalneLin.Remote
{
	#region Device
	/// <summary>
	/// Wrapper of device information
	/// </summary>
	public class Device
	{
		public String name;
		public String identifier;
		public byte sourceType;
    }
	#endregion

	#region DeviceInfo
	public class DeviceInfo
	{
		/// <summary>
		/// The available devices
		/// </summary>
		public Device[] devices;
	}
	#endregion
}
