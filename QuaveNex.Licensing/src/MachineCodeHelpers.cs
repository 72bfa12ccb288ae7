/*
 * Derives a machine fingerprint: the OS family name is joined to the first usable network
 * adapter's physical address, then SHA-256 hashed and Base64 encoded. The private helpers build
 * the text that the public method hashes.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;



namespace QuaveNex.Licensing
{
    public static class MachineCodeHelpers
    {

        // Helper method to generate SHA-256 hash of the MAC address
        public static string GetHashedMacAddress()
        {
            string macAddress = GetMacAddress();
            using (SHA256 sha256 = SHA256.Create())
            {
                // UTF-8 text such as "Linux:" plus an address gives a 32-byte digest, which Base64
                // turns into 44 characters.
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(macAddress));
                return Convert.ToBase64String(hashBytes);
            }
        }


        private static String GetMacAddress()
        {
            var osPlatform = "Unknown OS";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                osPlatform = "Windows";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                osPlatform = "OSX";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                osPlatform = "Linux";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.FreeBSD))
            {
                osPlatform = "Free BSD";
            }
            else
            {
                // Platforms outside the four checked throw here, so no hash is produced.
                throw new System.PlatformNotSupportedException("Only Windows and macOS are supported.");
            }


            return osPlatform + ":" + CalculateMacAddress();


        }

        private static String CalculateMacAddress() {
            // Loopback and adapters not up are skipped; the first remaining one with a non-empty
            // address wins, so the result follows enumeration order.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Up))
            {
                System.Net.NetworkInformation.PhysicalAddress physicalAddress = nic.GetPhysicalAddress();
                if (physicalAddress != null && !string.IsNullOrEmpty(physicalAddress.ToString()))
                {
                    return physicalAddress.ToString();
                }
            }
            // With no qualifying adapter this fixed text is hashed instead.
            return "Windows MAC address not found.";
        }
    }
}
