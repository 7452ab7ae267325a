namespace JalneLin.Remote
{
	public class DeviceInfo
	{
		public string description;
		public string hostArchitecture;
		public string manufacturer;
		// name is reserverd and does not work on constructors....
		public string nameStr; // since 1.1
		public string serialNumber;
		public string serverVersion = null; // null because not used in the c#
		/// <summary>
		/// Holds the device list. The other fields may stay null.
		/// </summary>
		public Device[] devices;
	}
}
