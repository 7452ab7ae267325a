namespace JalneLin.Remote
{
	/// <summary>
	/// The constructor is internal, so only this assembly can create devices.
	/// </summary>
	public class Device
	{
		internal static readonly ushort _VERSION = 1;

		public string name;
		public string identifier;
		public string description;
		/// <summary>
		/// Null means unknown. 0 is the explicit "other" value, which is different from unknown.
		/// </summary>
		public byte? sourceType = null; // null means that no information is known.
		public byte? detectorType = null; // null means that no information is known.
		public byte? applicationType = null; // null means that no information is known.
		/// <summary>
		/// Defaults to false. Nothing shown here sets it.
		/// </summary>
		public bool isSelected = false;

		// Here follows some standard values for the sourceType variable
		public const byte OTHER_DEVICE = 0;
		public const byte MASS_SPECTROMETER = 1;
		public const byte DETECTOR = 2;

		// Here follows some standard values for the detectorType variable
		public const byte OTHER_DETECTOR = 0;
		public const byte OPTICAL_DETECTOR = 1;

		// Here follows some standard values for the applicationType variable
		public const byte APPLICATION_TYPE_OTHER = 0;
		public const byte APPLICATION_TYPE_FT_ICR = 1;
		public const byte APPLICATION_TYPE_APD = 2;
		public const byte APPLICATION_TYPE_ELECTRON_MULTIPLIER = 3;
		public const byte APPLICATION_TYPE_VUV = 4;

		internal Device()
		{
		}
	}
}
