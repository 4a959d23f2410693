namespace OpenLicense.LicenseFile
{
	/// <summary>
	/// Interface for license file data. License files can have a multitude of data.
	/// This interface defines the basic required for any ILicenseData item.
	/// </summary>
	public interface ILicenseData
	{
		/// <summary>
		/// Retrieves a string of xml formated license data.
		/// </summary>
		/// <returns>xml formated string of data</returns>
		string ToXmlString();
        /// <summary>
        /// Determines if the data has been saved to disk since the data was modified
        /// </summary>
        bool IsDirty { get; }
        /// <summary>
        /// Notifies the data that it has been saved, clears IsDirty.  
        /// </summary>
        void Saved();
	}
}
