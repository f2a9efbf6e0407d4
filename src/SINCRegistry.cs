/*
 * Reads the install folder from the machine-wide registry value InstallLocation. If that key or
 * value is missing, it falls back to the 32-bit view under Wow6432Node.
 */
using System;
using System.Security;

namespace HotelCMSCron
{
    internal class SINCRegistry
    {
        internal static string readRegistry()
        {
            string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\HotelTV";
            string value = (string) Microsoft.Win32.Registry.GetValue(regPath, "InstallLocation",null);
            if (value == null)
            {
                regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Quavilor\HotelTV";
                try
                {
                    value = (string)Microsoft.Win32.Registry.GetValue(regPath, "InstallLocation", null);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // Both lookups returned null, so callers get RegistryException, a SecurityException
            // subtype with a fixed message.
            if (value == null)
            {
                throw new RegistryException();
            }
            return value;
        }
    }

    internal sealed class RegistryException : SecurityException
    {
        public override string Message
        {
            get
            {
                return "SINC Registry not found";
            }
        }
    }
}
