/*
 * Provides string encryption and decryption with AES-128 (hex text) and DES (Base64 text), plus
 * MD5, SHA1 and SHA256 digests returned as lowercase hex. The AES pair derives a 16-byte key from
 * a string and uses a 16-byte zero IV, so text encrypted by EncryptAES128 can only be read back by
 * DecryptAES128 with the same key string. The DES pair uses the 8-byte key as both key and IV, and
 * reports failures in a WPF message box before returning null. The string-key overloads convert
 * the key to bytes and delegate to the byte-array versions.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Windows;

namespace ZalneVia
{
    /// <summary>
    /// 암복호화 관련 함수모음 클래스
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// AES 128 bit 암호화(16 바이트 고정)
        /// </summary>
        /// <param name="_plainText">암호화 할 문자열</param>
        /// <param name="_key">암호화 배열값 (최대 16 자리)</param>
        /// <returns>암호화 된 문자열</returns>
        public static string EncryptAES128(string _plainText, string _key)
        {
            // Empty or null text or key returns an empty string rather than throwing, so an empty
            // result can mean either bad input or empty plaintext.
            if (_plainText == null || _plainText.Length <= 0) return string.Empty;
            if (_key == null || _key.Length <= 0) return string.Empty;

            byte[] encrypted;
            using (var aes = Aes.Create())
            {
                // The key string's UTF-8 bytes are copied into a 16-byte buffer: "abc" fills 3
                // bytes and leaves 13 zero bytes, while a 20-character ASCII key keeps only its
                // first 16 bytes. Decryption must derive the key the same way.
                byte[] keyBytes = Encoding.UTF8.GetBytes(_key);
                byte[] temp = new byte[16];
                int iLength = keyBytes.Length;
                if (iLength > temp.Length) iLength = temp.Length;
                Array.Copy(keyBytes, temp, iLength);
                aes.Key = temp;
                // A 16-byte zero IV with the default CBC mode means the same text and key always
                // produce the same ciphertext.
                aes.IV = new byte[16];
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var mStream = new MemoryStream())
                {
                    using (var cStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sWriter = new StreamWriter(cStream))
                        {
                            sWriter.Write(_plainText);
                        }
                        // ToArray is read only after the StreamWriter's using block has disposed
                        // it, which also closes the CryptoStream and writes the final padded
                        // block. With the default PKCS7 padding, 2 bytes of text become one
                        // 16-byte block.
                        encrypted = mStream.ToArray();
                    }
                }
            }

            StringBuilder Result = new StringBuilder();
            foreach (var _byte in encrypted)
            {
                // Each byte becomes two uppercase hex digits, so a 16-byte block gives 32
                // characters. DecryptAES128 relies on this even-length hex form.
                Result.Append(_byte.ToString("X2"));
            }

            return Result.ToString();
        }

        /// <summary>
        /// AES 128 bit 암호화 값을 복호화
        /// </summary>
        /// <param name="_cipherText">복호화 할 문자열</param>
        /// <param name="_key">암호화에 사용 된 키</param>
        /// <returns>복호화된 문자열 / 16진수로 된 문자열이 아닐 경우 원 값을 그대로 반환</returns>
        public static string DecryptAES128(string _cipherText, string _key)
        {
            if (_cipherText == null || _cipherText.Length <= 0) return string.Empty;
            if (_key == null || _key.Length <= 0) return string.Empty;
            // Input of odd length cannot be hex pairs, so it is returned unchanged. Callers can
            // therefore pass plain, unencrypted values through this method.
            if (_cipherText.Length % 2 != 0) return _cipherText;
            for (int i = 0; i < _cipherText.Length; i++)
            {
                // Any character outside 0-9, a-f and A-F also makes the method return the input as
                // is, before any cryptography runs.
                char c = Convert.ToChar(_cipherText.Substring(i,1));
                bool isValid = ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'));
                if(!isValid) return _cipherText;
            }

            string text = null;
            using (var aes = Aes.Create())
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(_key);
                byte[] temp = new byte[16];
                int iLength = keyBytes.Length;
                if (iLength > temp.Length) iLength = temp.Length;
                Array.Copy(keyBytes, temp, iLength);
                aes.Key = temp;
                aes.IV = new byte[16];
                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                var len = _cipherText.Length;
                byte[] data = new byte[len / 2];

                // Parses two hex characters per byte: "0AFF" becomes {0x0A, 0xFF}.
                for (int i = 0; i < len; i += 2)
                {
                    data[i / 2] = Convert.ToByte(_cipherText.Substring(i, 2), 16);
                }

                using (var mStream = new MemoryStream(data))
                {
                    using (var cStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (var sReader = new StreamReader(cStream))
                        {
                            // A wrong key or altered data usually fails the padding check while
                            // reading. The exception is caught and the original hex string is
                            // returned, so the caller gets the input back instead of an error.
                            try
                            {
                                text = sReader.ReadToEnd();
                            }
                            catch (Exception)
                            {
                                return _cipherText;
                            }
                        }
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// DES 대칭키 암호화. System.Windows.MessageBox.Show 사용
        /// </summary>
        /// <param name="plain_text">암호화 대상 문자열</param>
        /// <param name="deskey">8바이트의 DES 암호화 키</param>
        /// <returns></returns>
        public static string EncryptDES(string plain_text, byte[] deskey)
        {
            DESCryptoServiceProvider pDes = null;
            MemoryStream pMStrm = null;
            CryptoStream pCStrm = null;
            StreamWriter pSwtrm = null;
            string strEncData = "";

            if (string.IsNullOrEmpty(plain_text))
                return string.Empty;

            // The key length is checked outside the try block, so a key that is not 8 bytes throws
            // to the caller and does not show a message box.
            if (deskey.Length != 8)
                throw new Exception("Invalid key. Key length must be 8 byte.");

            try
            {
                pDes = new DESCryptoServiceProvider();
                pMStrm = new MemoryStream();
                // The same 8 bytes are passed as both key and IV, and DecryptDES must do the same
                // to reverse this.
                pCStrm = new CryptoStream(pMStrm, pDes.CreateEncryptor(deskey, deskey), CryptoStreamMode.Write);
                pSwtrm = new StreamWriter(pCStrm);
                pSwtrm.Write(plain_text);
                pSwtrm.Flush();
                // FlushFinalBlock writes the padded last block into the memory stream; without it
                // the Base64 output would be missing its final block.
                pCStrm.FlushFinalBlock();
                pSwtrm.Flush();

                // GetBuffer can return an array larger than the data written, so the conversion is
                // limited to the stream's Length.
                strEncData = Convert.ToBase64String(pMStrm.GetBuffer(), 0, Convert.ToInt32(pMStrm.Length));
            }
            catch (Exception e)
            {
                // Any failure shows a message box and returns null, which callers must tell apart
                // from the empty string returned for empty input.
                System.Windows.MessageBox.Show(e.Message);
                return null;
            }
            finally
            {
                // Disposal runs from the writer down to the provider, the reverse of creation, and
                // each object is null-checked because creation may have stopped partway.
                if (pSwtrm != null) pSwtrm.Dispose();
                if (pCStrm != null) pCStrm.Dispose();
                if (pMStrm != null) pMStrm.Dispose();
                if (pDes != null) pDes.Dispose();
            }

            return strEncData;
        }

        /// <summary>
        /// DES 대칭키 암호화
        /// </summary>
        /// <param name="plain_text">암호화 대상 문자열</param>
        /// <param name="deskey">8바이트의 DES 암호화 키</param>
        /// <returns></returns>
        public static string EncryptDES(string plain_text, string deskey)
        {
            // ASCII encoding gives one byte per character, so the key string must be exactly 8
            // characters, and any non-ASCII character becomes '?'.
            return EncryptDES(plain_text, System.Text.Encoding.ASCII.GetBytes(deskey));
        }


        /// <summary>
        /// DES 대칭키 복호화. System.Windows.MessageBox.Show 사용
        /// </summary>
        /// <param name="cypher_text">복호화 대상 문자열</param>
        /// <param name="deskey">8바이트의 DES 암호화 키</param>
        /// <returns></returns>
        public static string DecryptDES(string cypher_text, byte[] deskey)
        {
            DESCryptoServiceProvider pDec = null;
            MemoryStream pMStrm = null;
            CryptoStream pCStrm = null;
            StreamReader pSrdr = null;
            string strDecData = "";

            if (string.IsNullOrEmpty(cypher_text))
                return string.Empty;

            if (deskey.Length != 8)
                throw new Exception("Invalid key. Key length must be 8 byte.");

            try
            {
                pDec = new DESCryptoServiceProvider();
                // Input that is not valid Base64 throws a FormatException here, which the catch
                // below reports and turns into null.
                pMStrm = new MemoryStream(Convert.FromBase64String(cypher_text));
                pCStrm = new CryptoStream(pMStrm, pDec.CreateDecryptor(deskey, deskey), CryptoStreamMode.Read);
                pSrdr = new StreamReader(pCStrm);
                strDecData = pSrdr.ReadToEnd();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return null;
            }
            finally
            {
                if (pSrdr != null) pSrdr.Dispose();
                if (pCStrm != null) pCStrm.Dispose();
                if (pMStrm != null) pMStrm.Dispose();
                if (pDec != null) pDec.Dispose();
            }

            return strDecData;
        }

        /// <summary>
        /// DES 대칭키 복호화
        /// </summary>
        /// <param name="cypher_text">복호화 대상 문자열</param>
        /// <param name="deskey">8바이트의 DES 암호화 키</param>
        /// <returns></returns>
        public static string DecryptDES(string cypher_text, string deskey)
        {
            // Uses the same ASCII conversion as the string overload of EncryptDES, so both sides
            // derive identical key bytes.
            return DecryptDES(cypher_text, System.Text.Encoding.ASCII.GetBytes(deskey));
        }

        /// <summary>
        /// 입력된 문자열의 MD5 해시를 구함
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetMD5Hash(string input)
        {
            // The text is hashed as UTF-8 and each byte is written as two lowercase hex digits,
            // giving a 32-character digest.
            System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
            bs = x.ComputeHash(bs);
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            foreach (byte b in bs)
            {
                s.Append(b.ToString("x2").ToLower());
            }

            return s.ToString();
        }

        /// <summary>
        /// 입력된 문자열의 SHA1 해시를 구함
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetSHA1Hash(string input)
        {
            // Same steps as GetMD5Hash with SHA1, giving 40 hex characters.
            System.Security.Cryptography.SHA1CryptoServiceProvider x = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
            bs = x.ComputeHash(bs);
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            foreach (byte b in bs)
            {
                s.Append(b.ToString("x2").ToLower());
            }

            return s.ToString();
        }

        /// <summary>
        /// 입력된 문자열의 SHA256 해시를 구함
        /// </summary>
        /// <param name="_input">문자열</param>
        /// <returns>문자열의 SHA256 해시</returns>
        public static string GetSHA256Hash(string _input)
        {
            // Defaults to UTF-8, so it matches the encoding used by the MD5 and SHA1 helpers.
            return GetSHA256Hash(_input, Encoding.UTF8);
        }

        /// <summary>
        /// 입력된 문자열의 SHA256 해시를 구함
        /// </summary>
        /// <param name="_input">문자열</param>
        /// <param name="_encode">인코딩 Encoding.UTF8 :권장</param>
        /// <returns>문자열의 SHA256 해시</returns>
        public static string GetSHA256Hash(string _input, Encoding _encode)
        {
            SHA256 sha256 = SHA256.Create();
            // The encoding decides which bytes are hashed, so the same non-ASCII text gives
            // different digests under different encodings. The result is always 64 lowercase hex
            // characters.
            byte[] bs = sha256.ComputeHash(_encode.GetBytes(_input));
            StringBuilder s = new StringBuilder();
            foreach (byte b in bs)
            {
                s.Append(b.ToString("x2").ToLower());
            }
            return s.ToString();
        }
    }
}
