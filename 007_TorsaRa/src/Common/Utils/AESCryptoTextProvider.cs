/*
 * Encrypts and decrypts text with AES in CBC mode with PKCS7 padding, using a fixed key and IV
 * held as string constants. Each call builds a new cipher, derives a 16-byte key from the key
 * string and uses the IV bytes as they are. Text from AESEncrypt is Base64, and only AESDecrypt
 * with the same constants turns it back into the original string.
 */
using System;
using System.Text;

namespace TorsaRa.Common.Utils
{
    public class AESCryptoTextProvider
    {
        /// <summary>
        /// Its UTF-8 bytes become the cipher key after being cut or zero-padded to exactly 16
        /// bytes.
        /// </summary>
        public const string PassWrod = "KEY_PLACEHOLDER1";

        /// <summary>
        /// Used without any padding, so its UTF-8 form must be exactly 16 bytes, the AES block
        /// size; any other length makes the IV setter throw.
        /// </summary>
        public const string IV = "IV_PLACEHOLDER16";

        /// <summary>
        /// AES加密算法
        /// </summary>
        /// <param name="text">明文字符串</param>
        /// <returns>字符串</returns>
        public static string AESEncrypt(string text)
        {
            System.Security.Cryptography.RijndaelManaged rijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
            rijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;
            rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            // 填充key
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(PassWrod);
            // Forcing the key to 16 bytes selects AES-128: a longer string is truncated to its
            // first 16 bytes, and a shorter one is followed by zero bytes.
            byte[] padding1 = new byte[16];
            int length1 = keyBytes.Length;
            if (length1 > padding1.Length) length1 = padding1.Length;
            System.Array.Copy(keyBytes, padding1, length1);
            rijndaelCipher.Key = padding1;

            // 填充iv
            byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(IV);
            rijndaelCipher.IV = ivBytes;
            System.Security.Cryptography.ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = System.Text.Encoding.UTF8.GetBytes(text);
            // PKCS7 always adds padding, so 5 plaintext bytes give one 16-byte block and 16 bytes
            // give two blocks; a single 16-byte block encodes as 24 Base64 characters.
            byte[] cipherBytes = transform.TransformFinalBlock(plainText, 0, plainText.Length);
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// AES解密算法
        /// </summary>
        /// <param name="text">密文字符串</param>
        /// <returns>字符串</returns>
        public static string AESDecrypt(string text)
        {
            System.Security.Cryptography.RijndaelManaged rijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
            rijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;
            rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            // 将字符串转为加密数组
            byte[] encryptedData = Convert.FromBase64String(text);

            // 填充key
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(PassWrod);
            byte[] padding1 = new byte[16];
            int length1 = keyBytes.Length;
            if (length1 > padding1.Length) length1 = padding1.Length;
            System.Array.Copy(keyBytes, padding1, length1);
            rijndaelCipher.Key = padding1;

            // 填充iv
            byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(IV);
            rijndaelCipher.IV = ivBytes;
            System.Security.Cryptography.ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
            // Throws a CryptographicException when the last block's padding does not check out, as
            // with a wrong key or altered data; input that is not Base64 has already failed in
            // FromBase64String with a FormatException.
            byte[] plainText = transform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            return System.Text.Encoding.UTF8.GetString(plainText);
        }
    }
}
