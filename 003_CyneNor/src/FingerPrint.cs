/*
 * Builds a machine identifier from CPU and BIOS properties read through WMI, hashes it with MD5
 * and caches it for the rest of the process. Value joins the CPU and BIOS strings and hashes their
 * UTF-8 bytes. It then inserts a dash after the 16th character of the text that
 * Util.ByteArrayToString returns.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;


namespace CyneNor
{
    public static class FingerPrint
    {
        /// <summary>
        /// Empty means not yet computed. A computed value always contains the inserted dash, so it
        /// is built once; there is no locking, so concurrent first calls may each compute it.
        /// </summary>
        private static string _fingerPrint = string.Empty;

        public static string Value()
        {
            if (string.IsNullOrEmpty(_fingerPrint))
            {
                // Trim removes the separator space when one side came back empty.
                string cpuIdAndBiosId = (GetCpuId() + " " + BiosId()).Trim();

                _fingerPrint = ComputeMd5(Encoding.UTF8.GetBytes(cpuIdAndBiosId));
                _fingerPrint = _fingerPrint.Insert(16, "-");
            }
            return _fingerPrint;
        }

        public static string ComputeMd5(byte[] data)
        {
            MD5 md5 = MD5.Create(); // MD5 is good enough
            byte[] computeHash = md5.ComputeHash(data);

            return Util.ByteArrayToString(computeHash);
        }

        private static string GetIdentifier(string wmiClass, string wmiProperty)
        {
            try
            {
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("Select " + wmiProperty + " From " + wmiClass))
                using (ManagementObjectCollection moc = mos.Get())
                {
                    string result = "";
                    // Only the first instance counts. A non-null value is returned at once, a null
                    // value stops the loop and returns null, and no instances leaves "" as the
                    // result.
                    foreach (ManagementObject mo in moc)
                    {
                        result = mo[wmiProperty]?.ToString();
                        if (result == null)
                            break;
                        else
                            return result; // only the first value will be returned
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                // Any WMI failure yields an empty string, not null. GetCpuId's fallbacks test only
                // for null, so they are skipped in that case.
                return string.Empty;
            }
        }

        private static string GetCpuId()
        {
            // Uses first CPU identifier available in order of preference
            // Don't get all identifiers, as very time consuming
            string retVal = GetIdentifier("Win32_Processor", "ProcessorId");
            // The fallback runs only when the first processor reports a null ProcessorId;
            // MaxClockSpeed is appended only on this path.
            if (retVal == null) //If no ProcessorId, use Name
            {
                retVal = GetIdentifier("Win32_Processor", "Name");
                if (retVal == null) //If no Name, use Manufacturer
                {
                    retVal = GetIdentifier("Win32_Processor", "Manufacturer");
                }
                //Add clock speed for extra security
                retVal += GetIdentifier("Win32_Processor", "MaxClockSpeed");
            }
            return retVal;
        }

        private static string BiosId()
        {
            // Null parts concatenate as empty strings, so missing BIOS properties just shorten the
            // text.
            return GetIdentifier("Win32_BIOS", "Manufacturer")
            + GetIdentifier("Win32_BIOS", "SMBIOSBIOSVersion")
            + GetIdentifier("Win32_BIOS", "IdentificationCode")
            + GetIdentifier("Win32_BIOS", "SerialNumber")
            + GetIdentifier("Win32_BIOS", "ReleaseDate")
            + GetIdentifier("Win32_BIOS", "Version");
        }
    }
}
