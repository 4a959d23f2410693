using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace OpenLicense.LicenseFile
{
	/// <summary>
	/// Main Abstract class that all objects have to inherit.
	/// </summary>
	public abstract class AbstractLicenseData : ILicenseData
	{
		/// <summary>
		/// Nothing in this base class sets this to true; derived classes do, and Saved clears it.
		/// </summary>
		protected bool isDirty = false;

		/// <summary>
		/// Override this method to return the CDATA given to the LicenseFile correctly.
		/// </summary>
		public abstract string ToXmlString();

		/// <summary>
		/// Call this to indicate to the license that we have been saved.
		/// </summary>
		public void Saved()
		{
			// Call only after the owning file has written ToXmlString output, or IsDirty stays
			// true.
			isDirty = false;
		}
		
		/// <summary>
		/// Hidden from property grids and read-only to callers; derived classes change the isDirty
		/// field directly.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Bindable(false)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gets if this object has changed since the last save.")]
		public bool IsDirty 
		{
			get 
			{
				return isDirty;
			}
		}
	}


	/// <summary>
	/// Main Abstract class that all constraints have to inherit to be given to an OpenLicenseFile.
	/// Inherit this class to create your own Constraints to be added to a license file.
	/// </summary>
	public abstract class AbstractConstraint : AbstractLicenseData, IConstraint
	{
		/// <summary>
		/// Name and description start as empty strings rather than null, so readers get "" until a
		/// setter or FromXml fills them.
		/// </summary>
		private string name = string.Empty;
		private string description = string.Empty;
		/// <summary>
		/// Stays null until something assigns License, so Validate code that reads it needs it set
		/// first.
		/// </summary>
		private OpenLicenseFile license = null;
		/// <summary>
		/// Null by default, matching the DefaultValue attribute on Icon.
		/// </summary>
		private System.Drawing.Icon icon = null;


		/// <summary>
		/// Validates this constraint.
		/// </summary>
		public abstract bool Validate();
		
		/// <summary>
		/// Use this method to set your properties of your Constraint from an Xml string.
		/// </summary>
		public abstract void FromXml(string xmlData);


		/// <summary>
		/// Use this method to set your properties of your Constraint from an Xml node.
		/// </summary>
		public abstract void FromXml(XmlNode xmlData);


		/// <summary>
		/// Use this method to Dispose of any objects you have created.
		/// </summary>
		public void Dispose()
		{
		}


		#region Public Properties

		/// <summary>
		/// Gets or Sets the OpenLicenseFile Object this constraint belongs to.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0)]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gets or Sets OpenLicenseFile this constraint belongs to.")]
		public OpenLicenseFile License 
		{
			get 
			{
				return license;
			}
			set 
			{
				license = value;
			}
		}


		/// <summary>
		/// Gets or Sets the name of this constraint.
		/// </summary>
		[Category("Constraints")]
		[DefaultValue("")]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gets or Sets the name of this constraint.")]
		[Browsable(true)]
		public string Name 
		{
			get 
			{
				return name;
			}
			set 
			{
				name = value;
			}
		}


		/// <summary>
		/// Gets or Sets the description of this constraint.
		/// </summary>
		[Category("Constraints")]
		[DefaultValue("")]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gets or Sets the description of this constraint.")]
		[Browsable(false)]
		[ReadOnly(true)]
		public string Description 
		{
			get 
			{
				return description;
			}
			// ReadOnly(true) only blocks editing in a property grid; code can still assign a value
			// here.
			set 
			{
				description = value;
			}
		}


		/// <summary>
		/// Gets or Sets the icon for this constraint.
		/// </summary>
		[Category("Constraints")]
		[DefaultValue((string)null)]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gets or Sets the icon for this constraint.")]
		[Browsable(true)]
		public System.Drawing.Icon Icon
		{
			get 
			{
				return icon;
			}
			set 
			{
				icon = value;
			}
		}
		#endregion
	}
}
