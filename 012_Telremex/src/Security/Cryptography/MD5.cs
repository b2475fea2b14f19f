using System.Text;
using System.Security.Cryptography;

namespace Telremex.Security.Cryptography
{
    /// <summary>
    /// MD5 hash provider.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public sealed class MD5
    {
        #region Member Variables
        private System.Security.Cryptography.MD5 pMD5CryptoServiceProvider;
        #endregion

        #region Constructors
        /// <summary>
        /// MD5 hash provider constructor.
        /// </summary>
        public MD5()
        {
            InitializeMD5CSP();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Computes the MD5 hash of a string.
        /// </summary>
        /// <param name="data">Specifies the data to be hashed.</param>
        public byte[] Encrypt(string data)
        {
            byte[] result;
            // The hash covers the Encoding.Default bytes of the string, so a hash only matches one
            // made from the same string under the same encoding.
            result = pMD5CryptoServiceProvider.ComputeHash(Encoding.Default.GetBytes(data));
            return result;
        }
        /// <summary>
        /// Computes the MD5 hash of a string as a hexadecimal string.
        /// </summary>
        /// <param name="data">Specifies the data to be hashed.</param>
        public string EncryptToString(string data)
        {
            byte[] encryptedBytes = pMD5CryptoServiceProvider.ComputeHash(Encoding.Default.GetBytes(data));
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < encryptedBytes.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5 digest
                // becomes a 32-character string.
                result.Append(encryptedBytes[i].ToString("x2"));
            }
            return result.ToString();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes the MD5 cryptographic service provider.
        /// </summary>
        private void InitializeMD5CSP()
        {
            // One hash instance is created per object and shared by every call on it.
            pMD5CryptoServiceProvider = System.Security.Cryptography.MD5.Create();
        }
        #endregion
    }
}
