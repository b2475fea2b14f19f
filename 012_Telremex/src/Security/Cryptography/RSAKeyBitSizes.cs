using System.Security.Cryptography;

namespace Telremex.Security.Cryptography
{
    /// <summary>
    /// Describes the key bit sizes supported by the <see cref="RSAAsymmetricAlgorithm"/> class.
    /// </summary>
    public enum RSAKeyBitSizes
    {
        /// <summary>
        /// 384 bits.
        /// </summary>
        RSA384 = 384,

        /// <summary>
        /// 512 bits.
        /// </summary>
        RSA512 = 512,

        /// <summary>
        /// 1024 bits.
        /// </summary>
        RSA1024 = 1024,

        /// <summary>
        /// 2048 bits.
        /// </summary>
        RSA2048 = 2048
    }
}
