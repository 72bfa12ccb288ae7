/*
 * Checks that the hashed machine fingerprint is the same on two calls and decodes from Base64 to
 * 32 bytes, the length of a SHA-256 digest.
 */
using System;
using QuaveNex.Licensing;
using Xunit;

namespace QuaveNex.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void HashedMachineFingerprintIsStableBase64OfSha256()
        {
            string first = MachineCodeHelpers.GetHashedMacAddress();
            Assert.Equal(first, MachineCodeHelpers.GetHashedMacAddress());
            Assert.Equal(32, Convert.FromBase64String(first).Length);
        }
    }
}
