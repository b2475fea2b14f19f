using System;
using System.Security.Cryptography;
using System.Text;

namespace Telremex.Security.Cryptography
{
    /// <summary>
    /// RSA encryption/decryption provider.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public sealed class RSA
    {
        #region Member Variables
        /// <summary>
        /// Specifies weither to use OAEP padding.
        /// </summary>
        private bool pUseOaep;
        /// <summary>
        /// Specifies the RSA key bit size.
        /// </summary>
        private RSAKeyBitSizes pRSAKeyBitSizes;
        /// <summary>
        /// Specifies the RSA cryptographic service provider.
        /// </summary>
        private RSACryptoServiceProvider pRSACryptoServiceProvider;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the RSA key bit size.
        /// </summary>
        public int RSAKeyBitSizes
        {
            get { return pRSACryptoServiceProvider.KeySize; }
        }

        /// <summary>
        /// Returns the RSA key byte size.
        /// </summary>
        public int RSAKeyByteSizes
        {
            // Integer division of bits by 8; for example, a 2048-bit key gives 256 bytes, the
            // exact length of every ciphertext.
            get { return Convert.ToInt32(pRSACryptoServiceProvider.KeySize / 8); }
        }
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// The provider's default key size is used, and OAEP is off, so Encrypt and Decrypt use
        /// PKCS#1 v1.5 padding.
        /// </summary>
        private RSA()
        {
            pUseOaep = false;
            pRSACryptoServiceProvider = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// Chains to the default constructor so the fields are set before the given key replaces
        /// the provider's own.
        /// </summary>
        private RSA(string xmlStringKey)
            : this()
        {
            pRSACryptoServiceProvider.FromXmlString(xmlStringKey);
        }

        /// <summary>
        /// Does not chain to the default constructor, so it sets pUseOaep itself; the enum's
        /// numeric value is the key length in bits.
        /// </summary>
        private RSA(RSAKeyBitSizes bitSizes)
        {
            pUseOaep = false;
            pRSACryptoServiceProvider = new RSACryptoServiceProvider((int)bitSizes);
        }

        /// <summary>
        /// The null check covers a constructor that threw before the provider was assigned.
        /// Clearing PersistKeyInCsp keeps the key out of the key container once the provider is
        /// released.
        /// </summary>
        ~RSA()
        {
            if (pRSACryptoServiceProvider != null)
            {
                pRSACryptoServiceProvider.PersistKeyInCsp = false;
            }
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Creates and returns a RSA object.
        /// </summary>
        public static RSA CreateNewKey()
        {
            return new RSA();
        }
        /// <summary>
        /// Creates and returns a RSA object.
        /// </summary>
        /// <param name="bitSizes">Specifies the RSA key bit size.</param>
        public static RSA CreateNewKey(RSAKeyBitSizes bitSizes)
        {
            return new RSA(bitSizes);
        }
        /// <summary>
        /// Creates and returns a RSA object from a existing RSA key.
        /// </summary>
        public static RSA CreateFromKey(string xmlStringKey)
        {
            return new RSA(xmlStringKey);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Decrypts a byte array of encrypted data.
        /// </summary>
        /// <param name="dataToDecrypt">Specifies a byte array of encrypted data.</param>
        /// <param name="xmlPrivateKey">Specifies the RSA private key.</param>
        public byte[] Decrypt(byte[] dataToDecrypt, string xmlPrivateKey)
        {
            // Importing the key replaces this object's key for all later calls, not just this one.
            pRSACryptoServiceProvider.FromXmlString(xmlPrivateKey);
            return Decrypt(dataToDecrypt);
        }

        /// <summary>
        /// Decrypts a byte array of encrypted data.
        /// </summary>
        /// <param name="dataToDecrypt">Specifies a byte array of encrypted data.</param>
        public byte[] Decrypt(byte[] dataToDecrypt)
        {
            byte[] result = null;
            // This check runs first because a key holding only the public part cannot decrypt,
            // whatever the data.
            if (pRSACryptoServiceProvider.PublicOnly == true)
            {
                throw new Exception(string.Format("Private key is not available"));
            }
            // RSA ciphertext is always exactly the modulus length, so any other length is rejected
            // before the provider is called.
            if (dataToDecrypt.Length != RSAKeyByteSizes)
            {
                throw new Exception(string.Format("Encrypted data is not valid"));
            }
            try
            {
                result = pRSACryptoServiceProvider.Decrypt(dataToDecrypt, pUseOaep);
            }
            catch(CryptographicException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Decrypts a Base 64 string of encrypted data.
        /// </summary>
        /// <param name="dataToDecrypt">Specifies a Base 64 string of encrypted data.</param>
        public byte[] DecryptFromBase64String(string dataToDecrypt)
        {
            byte[] result = null;
            // Returns null for null or empty input instead of throwing. Text that is not valid
            // Base64 makes Convert.FromBase64String throw a FormatException.
            if (!string.IsNullOrEmpty(dataToDecrypt))
            {
                byte[] dataToDecryptByteArray = Convert.FromBase64String(dataToDecrypt);
                result = Decrypt(dataToDecryptByteArray);
            }
            return result;
        }

        /// <summary>
        /// Decrypts a Base 64 string of encrypted data.
        /// </summary>
        /// <param name="dataToDecrypt">Specifies a Base 64 string of encrypted data.</param>
        /// <param name="encoding">Specifies the character enconding used in the string.</param>
        public string DecryptFromBase64StringToString(string dataToDecrypt, Encoding encoding)
        {
            string result = string.Empty;
            // Returns an empty string when the input is null or empty, or when the encoding is
            // null.
            if (!string.IsNullOrEmpty(dataToDecrypt) && encoding != null)
            {
                byte[] dataToDecryptBytes = DecryptFromBase64String(dataToDecrypt);
                result = encoding.GetString(dataToDecryptBytes);
            }
            return result;
        }

        /// <summary>
        /// Decrypts a Base 64 string of encrypted data.
        /// </summary>
        /// <param name="dataToDecrypt">Specifies a Base 64 string of encrypted data.</param>
        public string DecryptFromBase64StringToString(string dataToDecrypt)
        {
            byte[] dataToDecryptByteArray = DecryptFromBase64String(dataToDecrypt);
            // A null result means the input was null or empty, and that case maps to an empty
            // string.
            if (dataToDecryptByteArray == null)
            {
                return string.Empty;
            }
            return Encoding.Default.GetString(dataToDecryptByteArray);
        }

        /// <summary>
        /// Encrypts a byte array of data.
        /// </summary>
        /// <param name="dataToEncrypt">Specifies an byte array of unencrypted data.</param>
        /// <param name="xmlPublicKey">Specifies the RSA public key.</param>
        public byte[] Encrypt(byte[] dataToEncrypt, string xmlPublicKey)
        {
            // Importing the public key replaces this object's key, including any private part it
            // held.
            pRSACryptoServiceProvider.FromXmlString(xmlPublicKey);
            return Encrypt(dataToEncrypt);
        }

        /// <summary>
        /// Encrypts a byte array of data.
        /// </summary>
        /// <param name="dataToEncrypt">Specifies an byte array of unencrypted data.</param>
        public byte[] Encrypt(byte[] dataToEncrypt)
        {
            byte[] result = null;
            try
            {
                // With PKCS#1 v1.5 padding the data can be at most the key's byte size minus 11.
                // For a 2048-bit key that is 245 bytes; longer data throws a
                // CryptographicException.
                result = pRSACryptoServiceProvider.Encrypt(dataToEncrypt, pUseOaep);
            }
            catch (CryptographicException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Encrypts a byte array of data.
        /// </summary>
        /// <param name="dataToEncrypt">Specifies an byte array of unencrypted data.</param>
        public string EncryptToBase64String(byte[] dataToEncrypt)
        {
            string result = string.Empty;
            // Returns an empty string for a null or empty array, so nothing is encrypted.
            if (dataToEncrypt != null && dataToEncrypt.Length > 0)
            {
                byte[] dataToEncryptByteArray = Encrypt(dataToEncrypt);
                result = Convert.ToBase64String(dataToEncryptByteArray);
            }
            return result;
        }

        /// <summary>
        /// Encrypts a byte array of data.
        /// </summary>
        /// <param name="dataToEncrypt">Specifies an byte array of unencrypted data.</param>
        /// <param name="encoding">Specifies the character enconding used in the string that will be encrypted.</param>
        public string EncryptToBase64String(string dataToEncrypt, Encoding encoding)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(dataToEncrypt) && encoding != null)
            {
                byte[] dataToEncryptBytes = encoding.GetBytes(dataToEncrypt);
                result = EncryptToBase64String(dataToEncryptBytes);
            }
            return result;
        }

        /// <summary>
        /// Encrypts a byte array of data.
        /// </summary>
        /// <param name="dataToEncrypt">Specifies an byte array of unencrypted data.</param>
        public string EncryptToBase64String(string dataToEncrypt)
        {
            // Uses Encoding.Default, the same encoding as the one-argument
            // DecryptFromBase64StringToString, so the two round-trip.
            return EncryptToBase64String(dataToEncrypt, Encoding.Default);
        }
        /// <summary>
        /// Exports the RSA key in a XML string.
        /// </summary>
        public string GetRSAXMLKey(bool includePrivateParameters)
        {
            // Passing false exports only the public modulus and exponent.
            return pRSACryptoServiceProvider.ToXmlString(includePrivateParameters);
        }
        /// <summary>
        /// Imports the RSA key from a XML string.
        /// </summary>
        public void SetRSAXMLKey(string xmlStringKey)
        {
            // Replaces the current key pair; passing only a public key makes PublicOnly true, and
            // Decrypt then throws.
            pRSACryptoServiceProvider.FromXmlString(xmlStringKey);
        }
        #endregion
    }
}
