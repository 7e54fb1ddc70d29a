using System;
using System.IO.Compression;
using System.Text;

namespace ZalneVia
{
    /// <summary>
    /// 자료 압축/복원 함수모음 클래스
    /// </summary>
    public static class CompressUtil
    {
        /// <summary>
        /// 문자열 압축
        /// </summary>
        /// <param name="str">압축 대상 String</param>
        /// <returns>압축된 값의 바이너리 형태</returns>
        public static byte[] Zip(string str)
        {
            // Produces raw deflate data with no gzip or zlib header, so it must be restored with a
            // raw deflate reader such as UnZip.
            using (var output = new System.IO.MemoryStream())
            {
                using (var deflate = new System.IO.Compression.DeflateStream(output, CompressionMode.Compress))
                {
                    using (var writer = new System.IO.StreamWriter(deflate, System.Text.Encoding.UTF8))
                    {
                        writer.Write(str);
                    }
                }
                // ToArray is called only after the deflate stream is disposed, because disposing
                // writes its final block. Reading earlier would give truncated data. MemoryStream
                // still allows ToArray once it is closed.
                return output.ToArray();
            }
        }

        /// <summary>
        /// 문자열 압축 후 Base64인코딩하여 반환
        /// </summary>
        /// <param name="str">압축 대상</param>
        /// <returns>압축된 문자열</returns>
        public static string ZipToBase64String(string str)
        {
            return System.Convert.ToBase64String(Zip(str));
        }

        /// <summary>
        /// 문자열 압축해제
        /// </summary>
        /// <param name="input">압축 된 바이너리값</param>
        /// <returns>압축 풀린 문자열</returns>
        public static string UnZip(byte[] input)
        {
            // Disposing the reader also closes the deflate and memory streams beneath it. Input
            // that is not valid deflate data throws instead of returning.
            using (var reader = new System.IO.StreamReader(new System.IO.Compression.DeflateStream(new System.IO.MemoryStream(input), CompressionMode.Decompress), System.Text.Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Base64로 인코딩 된 압축 문자열 압축해제
        /// </summary>
        /// <param name="input">압축 대상 문자열</param>
        /// <returns>압축 풀린 문자열</returns>
        public static string UnZipFromBase64String(string input)
        {
            // Invalid Base64 throws FormatException before decompression starts.
            return UnZip(Convert.FromBase64String(input));
        }
    }
}
