// Stand-in for the OpenLicense licensing library, which can't be had here. It holds only the
// members this program calls, and its provider always refuses: GetLicense gives no licence, so
// LocalLicenseManager finds none and the program runs as the demo. No key, setting or date
// lets it pass.
using System;
using System.ComponentModel;

namespace OpenLicense
{
    /// <summary>
    /// A licence file; this stand-in never issues one.
    /// </summary>
    public class OpenLicenseFile : License
    {
        public string FailureReason
        {
            get { return string.Empty; }
        }

        public override string LicenseKey
        {
            get { return string.Empty; }
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>
    /// The licence provider: it always refuses.
    /// </summary>
    public class OpenLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return null;
        }
    }
}
