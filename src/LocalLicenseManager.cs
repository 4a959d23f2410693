/*
 * Checks the application license through the component-model LicenseManager, using the OpenLicense
 * provider, and stores the license in a shared global.
 */
using System;
using System.ComponentModel;
using OpenLicense;
using OpenLicense.LicenseFile;

namespace TelriTra.WorshipManager
{
    [LicenseProvider(typeof(OpenLicenseProvider))]
    class LocalLicenseManager
    {
        public bool CheckLicense()
        {
            bool failedLicense = false;

            // A null license makes the method return true, meaning the check failed. A license
            // with a non-empty FailureReason throws ApplicationException carrying that reason, so
            // false means the license passed.
            LicenseManager.IsValid(typeof(LocalLicenseManager), this, out GlobalVars.global_License);
            if (GlobalVars.global_License == null)
            {
                failedLicense = true;
            }
            else
            {
                if (((OpenLicenseFile)GlobalVars.global_License).FailureReason != string.Empty)
                {
                    failedLicense = true;
                    throw new ApplicationException(((OpenLicenseFile)GlobalVars.global_License).FailureReason);
                }
            }
            return failedLicense;
        }
    }
}
