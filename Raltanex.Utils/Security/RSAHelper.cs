/*
 * RSA signing, verification, encryption and decryption with keys from X.509 certificates, PFX
 * files or RSAParameters, plus generation of key pairs saved as XML. Signatures hash with SHA-1
 * and the encryption calls pass false for OAEP, selecting PKCS#1 v1.5 padding. A signature from
 * SignDataWithPFX verifies only against a certificate holding the matching public key. Each method
 * disposes the RSA object it uses before returning.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Raltanex.Utils.Security
{
    public class RSAHelper
    {
        /// <summary>
        /// Loads the PFX bytes with its password and signs with its private key; the cast requires
        /// that key to be an RSACryptoServiceProvider.
        /// </summary>
        public static byte[] SignDataWithPFX(byte[] dataToSign, byte[] pfxFileRawData, string pfxPassword)
        {
            X509Certificate2 cert = new X509Certificate2(pfxFileRawData, pfxPassword);
            if (cert.HasPrivateKey == false)
                throw new CryptographicException("Certificate has not private key.");
            byte[] result = null;
            using (var rsa = ((RSACryptoServiceProvider)cert.PrivateKey))
            {
                result = rsa.SignData(dataToSign, SHA1.Create());
            }

            return result;
        }

        /// <summary>
        /// Only the certificate's public key is used, so a plain certificate is enough; a mismatch
        /// returns false.
        /// </summary>
        public static bool VerifyDataWithPFX(byte[] dataThatWasSigned, byte[] signature, byte[] cerFileRawData)
        {
            X509Certificate2 cert = new X509Certificate2(cerFileRawData);
            using (var key = (RSACryptoServiceProvider)cert.PublicKey.Key)
            {
                return key.VerifyData(dataThatWasSigned, SHA1.Create(), signature);
            }
        }

        /// <summary>
        /// Loads the PFX from a file path and encrypts with its public key; the padding caps input
        /// at the key size in bytes minus 11, 245 bytes for a 2048-bit key.
        /// </summary>
        public static byte[] RSAEncryptWithPFX(byte[] dataToEncrypt, string pfxFileName, string pfxPassword)
        {
            X509Certificate2 cert = new X509Certificate2(pfxFileName, pfxPassword);
            byte[] result = null;
            using (var rsa = (RSACryptoServiceProvider)cert.PublicKey.Key)
            {
                result = rsa.Encrypt(dataToEncrypt, false);
            }

            return result;
        }

        /// <summary>
        /// Reverses RSAEncryptWithPFX using the private key of the same PFX.
        /// </summary>
        public static byte[] RSADecryptWithPFX(byte[] dataToDecrypt, string pfxFileName, string pfxPassword)
        {
            X509Certificate2 cert = new X509Certificate2(pfxFileName, pfxPassword);
            byte[] result = null;
            using (var rsa = (RSACryptoServiceProvider)cert.PrivateKey)
            {
                result = rsa.Decrypt(dataToDecrypt, false);
            }

            return result;
        }

        /// <summary>
        /// Only CryptographicException is caught, printed and turned into null, so callers must
        /// check for null; other exceptions propagate.
        /// </summary>
        public static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo)
        {
            try
            {
                byte[] result = null;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    //Import the RSA Key information. This only needs
                    //toinclude the public key information.
                    rsa.ImportParameters(RSAKeyInfo);
                    result = rsa.Encrypt(DataToEncrypt, false);
                }

                return result;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Same null-on-CryptographicException contract as RSAEncrypt.
        /// </summary>
        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo)
        {
            try
            {
                byte[] result = null;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    //Import the RSA Key information. This needs
                    //to include the private key information.
                    rsa.ImportParameters(RSAKeyInfo);
                    result = rsa.Decrypt(DataToDecrypt, false);
                }

                return result;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Generate RSA key and save the full key and the public key as xml files
        /// </summary>
        /// <param name="dirToXmlFile">The directory the xml files are written to</param>
        public static void GenerateRSAKey(string dirToXmlFile)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                // Both files share this tick count so a full key and its public half can be
                // matched; the full-key XML includes the private parameters.
                var fileNameIdentity = DateTime.Now.Ticks;
                File.WriteAllText(Path.Combine(dirToXmlFile, String.Format("Full_Key_{0}.xml", fileNameIdentity)), rsa.ToXmlString(true));
                File.WriteAllText(Path.Combine(dirToXmlFile, String.Format("Public_Key_{0}.xml", fileNameIdentity)), rsa.ToXmlString(false));
            }
        }
    }
}
