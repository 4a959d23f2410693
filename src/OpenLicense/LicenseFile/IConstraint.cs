using System.Xml;
using System.Drawing;


namespace OpenLicense.LicenseFile
{
    /// <summary>
    /// Interface for Constraints
    /// </summary>
    public interface IConstraint
    {
        /// <summary>
        /// Determines if the constraint is valid
        /// </summary>
        /// <returns></returns>
        bool Validate();
        /// <summary>
        /// Get Xml from string
        /// </summary>
        /// <param name="xmlData"></param>
        void FromXml(string xmlData);
        /// <summary>
        /// Gets Xml from XmlNode
        /// </summary>
        /// <param name="xmlData"></param>
        void FromXml(XmlNode xmlData);
        /// <summary>
        /// Disposes constraint 
        /// </summary>
        void Dispose();
        /// <summary>
        /// Retrieves xml formatted constraint data
        /// </summary>
        /// <returns></returns>
        string ToXmlString();
        /// <summary>
        /// Reference to parent license
        /// </summary>
        OpenLicenseFile License { get; set; }
        /// <summary>
        /// Name of the constraint
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Description of the constraint
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Icon corresponding to this constraint type
        /// </summary>
        Icon Icon { get; set; }
        /// <summary>
        /// Determines if data was modified
        /// </summary>
        bool IsDirty { get; }        
        /// <summary>
        /// Notifies the license that it has been saved, clears the dirty bit
        /// </summary>
        void Saved();
    }
}
