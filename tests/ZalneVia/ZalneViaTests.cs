/*
 * Tests the ZalneVia helper library through its static calls: encryption and hashing round trips,
 * compression, checks and formatting of identity numbers, codes, addresses and passwords, and file
 * reading under a size limit. The password test reads System.Windows.MessageBox.Shown, the static
 * list the test shim fills on every call, so it also sees messages from earlier tests.
 */
using System.IO;
using System.Linq;
using Xunit;
using ZalneVia;

namespace Fenvonix.Tests.ZalneVia
{
    public class CryptoAndCompressTests
    {
        [Fact]
        public void CryptoRoundTripsAndHashes()
        {
            string plain = "정비소 ERP 비밀 1234";
            string aes = Crypto.EncryptAES128(plain, "testkey");
            // The cipher text is upper-case hexadecimal. Decrypting with a different key returns
            // some other text rather than throwing, so a wrong key is not reported as an error.
            Assert.Matches("^[0-9A-F]+$", aes);
            Assert.Equal(plain, Crypto.DecryptAES128(aes, "testkey"));
            Assert.NotEqual(plain, Crypto.DecryptAES128(aes, "otherkey"));
            // not hexadecimal: given back as it is
            Assert.Equal("plain text", Crypto.DecryptAES128("plain text", "testkey"));

            string des = Crypto.EncryptDES(plain, "8bytekey");
            Assert.NotEqual(plain, des);
            Assert.Equal(plain, Crypto.DecryptDES(des, "8bytekey"));

            // These are the well-known MD5 and SHA-256 digests of "abc", written in lower-case
            // hexadecimal.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypto.GetMD5Hash("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Crypto.GetSHA256Hash("abc"));
        }

        [Fact]
        public void CompressRoundTrips()
        {
            string text = string.Concat(Enumerable.Repeat("엔진오일 교환 / engine oil; ", 50));
            byte[] zipped = CompressUtil.Zip(text);
            // The text repeats one phrase 50 times, so its compressed byte count falls below its
            // character count. The Base64 pair is checked as a separate round trip.
            Assert.True(zipped.Length < text.Length);
            Assert.Equal(text, CompressUtil.UnZip(zipped));
            Assert.Equal(text, CompressUtil.UnZipFromBase64String(CompressUtil.ZipToBase64String(text)));
        }
    }

    public class DataVerifyTests
    {
        [Fact]
        public void IdentityNumbers()
        {
            // The two business numbers differ only in their last digit, and only one passes, so
            // that digit is checked against the others. Dashes are accepted, and five digits are
            // too short.
            Assert.True(DataVerify.IsValidSaUpNumb("123-45-67891", true));
            Assert.False(DataVerify.IsValidSaUpNumb("123-45-67890", true));
            Assert.False(DataVerify.IsValidSaUpNumb("0123456789", true)); // '01' 로 시작
            Assert.False(DataVerify.IsValidSaUpNumb("12345", true));

            // Resident numbers use the same last-digit pair; eleven digits with no dash are
            // refused.
            Assert.True(DataVerify.IsValidJuMinNumb("800101-1234560", false));
            Assert.False(DataVerify.IsValidJuMinNumb("800101-1234561", false));
            Assert.False(DataVerify.IsValidJuMinNumb("80010112345", false));

            string formatted = null;
            // Ten digits come back through the ref argument, grouped 3-2-5 with dashes.
            Assert.True(DataVerify.FormatSaUpNumb("1234567891", ref formatted));
            Assert.Equal("123-45-67891", formatted);
        }

        [Fact]
        public void IdentityNumbersWithADotAreRefused()
        {
            Assert.False(DataVerify.IsValidJuMinNumb("800101.234560", false));
            Assert.False(DataVerify.IsValidSaUpNumb("123.567891", true));
        }

        [Fact]
        public void CodesAndAddresses()
        {
            Assert.True(DataVerify.IsValidBarCode("8801234567893"));
            Assert.False(DataVerify.IsValidBarCode("8801234567894"));
            Assert.True(DataVerify.IsValidEmail("shop.kim@example.co.kr"));
            Assert.False(DataVerify.IsValidEmail("shop.kim@"));
            Assert.True(DataVerify.IsValidZipCode("123-456"));
            Assert.False(DataVerify.IsValidZipCode("12a-456"));
            // A two-digit area code gives groups of 2-4-4, and an eleven-digit mobile number gives
            // 3-4-4.
            Assert.Equal("02-1234-5678", DataVerify.FormatTelNumb("0212345678"));
            Assert.Equal("010-1234-5678", DataVerify.FormatTelNumb("01012345678"));
        }

        [Fact]
        public void PasswordRulesTellWhy()
        {
            Assert.True(DataVerify.IsValidPassword("abcd1234!"));
            Assert.False(DataVerify.IsValidPassword("abc1"));
            // Shown is never cleared, so these checks use Contains and match only the message
            // start, which comes before the tab and caption the shim appends.
            Assert.Contains(System.Windows.MessageBox.Shown, s => s.StartsWith("비밀번호는 영문, 숫자, 특수문자로 8자 이상"));
            Assert.False(DataVerify.IsValidPassword("12345678"));
            Assert.Contains(System.Windows.MessageBox.Shown, s => s.StartsWith("비밀번호는 숫자로만 만들 수 없습니다"));
            // When the second argument is true, a four-digit number is accepted but Korean letters
            // are not.
            Assert.True(DataVerify.IsValidPassword("1234", true));
            Assert.False(DataVerify.IsValidPassword("비밀번호", true));
        }

        [Fact]
        public void ReadFileReportsMissingAndTooLarge()
        {
            string missing = Path.Combine(Path.GetTempPath(), "zalnevia-none-" + System.Guid.NewGuid().ToString("N"));
            string err;
            Assert.Null(FileDir.ReadFileAllBytes(missing, out err));
            Assert.Equal("'" + missing + "' 파일을 찾을 수 없습니다.", err);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, new byte[100]);
                // A 100-byte file against a limit of 10 gives null and an error message. Against a
                // limit of 1000 it gives all 100 bytes and an empty error string.
                Assert.Null(FileDir.ReadFileAllBytes(file, out err, 10));
                Assert.StartsWith("파일 크기가 허용된 최대 크기(", err);
                Assert.Equal(100, FileDir.ReadFileAllBytes(file, out err, 1000).Length);
                Assert.Equal(string.Empty, err);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
