/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode and PKCS7 padding. Both methods
 * configure the algorithm from the key in the same way, so DecryptData reverses only data produced
 * by EncryptData with the same key. The key must be 16, 24 or 32 bytes long.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Raltanex.Utils.Security
{
    public class AESUtils
    {
        static public byte[] EncryptData(byte[] dataToEnc, byte[] key)
        {
            byte[] result;
            using (RijndaelManaged alg = new RijndaelManaged())
            {
                alg.Key = key;
                alg.IV = key.Take(alg.IV.Length).ToArray();
                alg.Padding = PaddingMode.PKCS7;
                alg.Mode = CipherMode.CBC;
                ICryptoTransform encryptor = alg.CreateEncryptor(alg.Key, alg.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(dataToEnc, 0, dataToEnc.Length);
                        // FlushFinalBlock writes the padded last block before the buffer is read;
                        // PKCS7 always adds 1 to 16 bytes, so 20 input bytes give 32 and 16 give
                        // 32.
                        cryptoStream.FlushFinalBlock();
                        result = memoryStream.ToArray();
                    }
                }
            }
            return result;
        }

        static public byte[] DecryptData(byte[] encData, byte[] key)
        {
            byte[] buffer = new byte[1024];

            int read;
            using (RijndaelManaged alg = new RijndaelManaged())
            {
                alg.Key = key;
                alg.IV = key.Take(alg.IV.Length).ToArray();
                alg.Padding = PaddingMode.PKCS7;
                alg.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = alg.CreateDecryptor(alg.Key, alg.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (MemoryStream encryptedStream = new MemoryStream(encData))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(encryptedStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Reads plaintext in 1 KB chunks until the stream ends, with padding
                            // stripped by the CryptoStream; input that is not whole 16-byte blocks
                            // or whose padding does not check throws CryptographicException.
                            while ((read = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                memoryStream.Write(buffer, 0, read);
                            }
                            cryptoStream.Flush();
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
        }
    }
}
