using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace CryptoModule
{
    /// <summary>
    /// Symmetric (AES, CBC) encryption of texts and files for the user data management.
    /// The key is derived from the pass phrase of this module, so the same text and IV always give the same result.
    /// </summary>
    static internal class CryptFunctions
    {
        #region Key material

        private const string PassPhrase = "EnableTool~UserDataManagement~SessionSetup";
        private const int DerivationIterations = 1000;

        private static readonly byte[] SaltBytes = Encoding.ASCII.GetBytes("UDM_Salt_v1!");

        // IV of the module's own for files: they must stay readable in a later run
        private static readonly byte[] FileInitVectorBytes = Encoding.ASCII.GetBytes("UDM_FileIV_v1.0!");

        private const int FileKeysize = 256;

        #endregion

        #region Text

        /// <summary>
        ///     Encrypts a text with the given IV and a key of the given size.
        /// </summary>
        /// <param name="text">Plain text</param>
        /// <param name="initVectorBytes">IV (16 bytes)</param>
        /// <param name="keySize">Key size in bits</param>
        /// <returns>The cipher text as Base64</returns>
        internal static string EncryptText(string text, byte[] initVectorBytes, int keySize)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), initVectorBytes, keySize));
        }


        /// <summary>
        ///     Decrypts a Base64 cipher text made by <see cref="EncryptText" />.
        /// </summary>
        /// <param name="cipherText">Cipher text as Base64</param>
        /// <param name="initVectorBytes">IV (16 bytes)</param>
        /// <param name="keySize">Key size in bits</param>
        /// <returns>The plain text</returns>
        internal static string DecryptText(string cipherText, byte[] initVectorBytes, int keySize)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText), initVectorBytes, keySize));
        }

        #endregion

        #region File

        /// <summary>
        ///     Writes a text encrypted to a file.
        /// </summary>
        /// <param name="text">Plain text</param>
        /// <param name="filePath">Path of the file</param>
        internal static void EncryptPFileFromString(string text, string filePath)
        {
            File.WriteAllBytes(filePath, Encrypt(Encoding.UTF8.GetBytes(text), FileInitVectorBytes, FileKeysize));
        }


        /// <summary>
        ///     Reads an encrypted file made by <see cref="EncryptPFileFromString" /> and loads its XML.
        /// </summary>
        /// <param name="filePath">Path of the file</param>
        /// <returns>The XML document</returns>
        /// <exception cref="CryptographicException">Thrown if the file is not encrypted by this module</exception>
        /// <exception cref="XmlException">Thrown if the text is no XML</exception>
        internal static XmlDocument DecryptXmlFile(string filePath)
        {
            var text = Encoding.UTF8.GetString(Decrypt(File.ReadAllBytes(filePath), FileInitVectorBytes, FileKeysize));
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(text);
            return xmlDocument;
        }

        #endregion

        #region Helper

        private static byte[] Encrypt(byte[] plainBytes, byte[] initVectorBytes, int keySize)
        {
            using (var aes = CreateAes(initVectorBytes, keySize))
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            }
        }

        private static byte[] Decrypt(byte[] cipherBytes, byte[] initVectorBytes, int keySize)
        {
            using (var aes = CreateAes(initVectorBytes, keySize))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
            }
        }

        private static Aes CreateAes(byte[] initVectorBytes, int keySize)
        {
            using (var password = new Rfc2898DeriveBytes(PassPhrase, SaltBytes, DerivationIterations))
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.KeySize = keySize;
                aes.Key = password.GetBytes(keySize / 8);
                aes.IV = initVectorBytes;
                return aes;
            }
        }

        #endregion
    }
}
