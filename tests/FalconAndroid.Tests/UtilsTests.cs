/*
 * Checks the shared helpers in Utils and EncryptTools against fixed inputs: version ordering, MD5
 * hashing, and round trips through the AES, 3DES and string-restoring pairs, plus the length of a
 * random key.
 */
using Model;
using SynchronizationProtocol;
using Xunit;

namespace FalconAndroid.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Each row gives two versions and whether the first should count as later; 1.10.0 beating
        /// 1.9.9 shows parts compare as numbers, and "1.6" is expected to beat "1.6.0".
        /// </summary>
        [Theory]
        [InlineData("1.8.5.0", "1.8.4.6", true)]
        [InlineData("1.10.0", "1.9.9", true)]
        [InlineData("1.8.4.6", "1.8.5.0", false)]
        [InlineData("1.8.5.0", "1.8.5.0", false)]
        [InlineData("1.6", "1.6.0", true)]
        [InlineData("1.6.3.16", "0.0.0.0", true)]
        public void IsVersionLaterComparesPartByPart(string v1, string v2, bool later)
        {
            Assert.Equal(later, Utils.IsVersionLater(v1, v2));
        }

        [Fact]
        public void Md5IsLowercaseHexAndBlankHasNone()
        {
            Assert.Equal("81dc9bdb52d04dc20036dbd8313ed055", Utils.GetMd5("1234"));
            // A single blank character is expected to give null rather than a hash.
            Assert.Null(Utils.GetMd5(" "));
        }

        [Fact]
        public void EncryptToolsRoundTrips()
        {
            string aes = EncryptTools.encryptAES128("2026-12-14 08:00:00", "test-secret", "test-vector");
            Assert.NotEqual("2026-12-14 08:00:00", aes);
            Assert.Equal("2026-12-14 08:00:00", EncryptTools.decryptAES128(aes, "test-secret", "test-vector"));
            // Decrypting with a different key is expected to return null rather than throw.
            Assert.Null(EncryptTools.decryptAES128(aes, "other-secret", "test-vector"));

            string des = EncryptTools.encrypt3DES("marca", "0123456789abcdefghijklmn");
            Assert.Equal("marca", EncryptTools.decrypt3DES(des, "0123456789abcdefghijklmn"));

            Assert.Equal("texto", EncryptTools.deObfuscateStr(EncryptTools.obfuscateStr("texto")));
            // Only the length, set by the first argument, is checked.
            Assert.Equal(12, EncryptTools.randomkey(12, 4).Length);
        }
    }
}
