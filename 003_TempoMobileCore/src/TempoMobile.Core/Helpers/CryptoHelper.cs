/*
 * Converts strings to Base64 AES ciphertext and back, using a constant UTF-8 key. Encrypt and
 * Decrypt both pass bytes through BouncyCastleCrypto. On each call that method builds a fresh
 * padded cipher in the static _cipher field and sets it up for the requested direction. Null or
 * empty input never reaches the cipher and yields null.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Paddings;
using System;
using System.Text;
using TempoMobile.Core.CrashReporting;

namespace TempoMobile.Core.Helpers
{
    public class CryptoHelper
    {
        static readonly Encoding _encoding = Encoding.UTF8;

        private const string KEY = "REPLACE_WITH_32_BYTE_SECRET_KEY!";

        static IBlockCipher _blockCipher = new AesEngine();
        static IBlockCipherPadding _padding = new Pkcs7Padding();
        static PaddedBufferedBlockCipher _cipher;

        public static string Encrypt(string text)
        {
            string encryptedText = null;
            if (!string.IsNullOrEmpty(text))
            {
                // Example: "abc" is 3 UTF-8 bytes, which PKCS7 pads to one 16-byte block, giving
                // 24 Base64 characters.
                encryptedText = Convert.ToBase64String(BouncyCastleCrypto(true, _encoding.GetBytes(text)));
            }
            return encryptedText;
        }

        public static string Decrypt(string text)
        {
            string decryptedText = null;

            if (!string.IsNullOrEmpty(text))
            {
                var bytes = BouncyCastleCrypto(false, Convert.FromBase64String(text));
                decryptedText = _encoding.GetString(bytes, 0, bytes.Length);
            }

            return decryptedText;
        }

        /// <summary>
        /// The AES key size follows the UTF-8 byte length of KEY, which must be 16, 24 or 32 bytes.
        /// A wrong key or bad padding on decrypt raises a CryptoException subtype, which is sent to
        /// crash reporting and then rethrown; a malformed Base64 string fails earlier in Convert
        /// and is not reported.
        /// </summary>
        static byte[] BouncyCastleCrypto(bool forEncrypt, byte[] input)
        {
            try
            {
                _cipher = null != _padding
                    ? new PaddedBufferedBlockCipher(_blockCipher, _padding)
                    : new PaddedBufferedBlockCipher(_blockCipher);

                byte[] key = _encoding.GetBytes(KEY);

                _cipher.Init(forEncrypt, new KeyParameter(key));
                return _cipher.DoFinal(input);
            }
            catch (CryptoException ex)
            {
                CrashReport.Instance.Send(ex);
                throw;
            }
        }
    }
}
