namespace OpenLicense {

/// <summary>Assembly level attribute containing the license encryption key.</summary>
/// <remarks>This attribute must be defined inside your assemblyinfo.cs file or such to be embedded.</remarks>
[global::System.AttributeUsage(global::System.AttributeTargets.Assembly)]
public class AssemblyOpenLicenseKeyAttribute : global::System.Attribute {
    public static global::System.String GetEncryptionKeyAttribute(global::System.Type type) {
        global::System.String key = string.Empty;
        // The type name is not assembly-qualified, so Type.GetType resolves it only from the
        // assembly holding this code or mscorlib. The attribute is read from the assembly that
        // defines the given type.
        global::OpenLicense.AssemblyOpenLicenseKeyAttribute attribute = (global::OpenLicense.AssemblyOpenLicenseKeyAttribute)global::System.Attribute.GetCustomAttribute(global::System.Reflection.Assembly.GetAssembly(type), global::System.Type.GetType("OpenLicense.AssemblyOpenLicenseKeyAttribute"));
        // An assembly without the attribute yields an empty string, the same result as an
        // attribute built with the parameterless constructor.
        if(attribute!=null)
            return attribute.EncryptionKey;
        else
            return string.Empty;
    }

    /// <summary>
    /// Chains to the key constructor, so the key is never null here.
    /// </summary>
    public AssemblyOpenLicenseKeyAttribute()
        : this("") {
    }
    private global::System.String encryptionKey = string.Empty;

    /// <summary>Initializes a new instance of the <see cref="AssemblyOpenLicenseKeyAttribute">OpenLicense.AssemblyOpenLicenseKeyAttribute</see> class.</summary>
    /// <param name="key">The encryption key.</param>
    public AssemblyOpenLicenseKeyAttribute(global::System.String key) {
        this.encryptionKey = key;
    }
    /// <summary>Gets the Encryption Key to be used for the license.</summary>
    [global::System.ComponentModel.Bindable(false)]
    [global::System.ComponentModel.DefaultValue("")]
    [global::System.ComponentModel.Description("Gets the Encryption Key to be used for the license.")]
    [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [global::System.ComponentModel.Browsable(true)]
    [global::System.ComponentModel.Category("Data")]
    public System.String EncryptionKey {
        get {
            return this.encryptionKey;
        }
    }
}

}
