/*
 * String helpers for synchronization: random keys drawn from fixed alphabets, Triple DES in ECB
 * mode and AES-128 in CBC mode (each producing or consuming Base64 text), and a reversible
 * byte-shifting transform with a three-character prefix. Every method is static and builds its own
 * cipher objects, so calls share no state.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace SynchronizationProtocol
{

    public class EncryptTools
    {

        /// <summary>
        /// type selects one of six alphabets, from 0 (digits) to 5 (alphanumerics with symbols).
        /// Each character comes from four RNG bytes read as an unsigned int and reduced modulo one
        /// less than that alphabet's length. A length of 0 gives an empty string, and a type
        /// outside 0–5 throws IndexOutOfRangeException.
        /// </summary>
        public static string randomkey(int length, int type = 0)
        {
            String[] alphabets ={ "01234567890",
                        "abcdefghijklmnopqrstuvwxyz",
                        "ABCDEFGHIJKLMNOPQRSTUVWXYZ",
                        "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz",
                        "01234567890ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz",
                        "01234567890ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz~!@#$%^&*()_+-|][}{"
                    };
            string result = "";
            using (RandomNumberGenerator r = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)

                {

                    r.GetBytes(buffer);
                    int f = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(alphabets[type].Length - 1));

                    result += alphabets[type][f];

                }
            }
            return result;
        }





        #region 3DES

        public static string KEY = "<3DES_KEY>";
        public static string IV = "<3DES_IV>";

        /// <summary>
        /// Decrypt the text
        /// </summary>
        public static string decrypt3DES(string text, string token)
        {
            // The token's UTF-8 bytes are the key, so the token must encode to a valid Triple DES
            // key length or the decryptor throws. This line runs first, so a null token throws
            // even for empty text.
            byte[] key = System.Text.Encoding.UTF8.GetBytes(token);
            using TripleDES tDESalg = TripleDES.Create();
            byte[] Iv = null;
            string clearText = string.Empty;
            // Null or empty text returns an empty string. Otherwise the text is Base64-decoded,
            // decrypted, and read back through StreamReader, which defaults to UTF-8.
            if (!string.IsNullOrEmpty(text))
            {
                Iv = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.ASCII.GetString(tDESalg.IV));
                // ECB mode uses no IV, so the vector built above does not change the output.
                tDESalg.Mode = System.Security.Cryptography.CipherMode.ECB;
                tDESalg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                using MemoryStream ms = new MemoryStream(Convert.FromBase64String(text));
                using CryptoStream cs = new CryptoStream(ms, tDESalg.CreateDecryptor(key, Iv), CryptoStreamMode.Read);
                using StreamReader reader = new StreamReader(cs);
                clearText = reader.ReadToEnd();
            }
            return clearText;
        }

        /// <summary>
        /// Encrypt the text
        /// </summary>
        /// <param name="text">string</param>
        public static string encrypt3DES(string text, string token)
        {
            // Mirrors decrypt3DES: UTF-8 text, the token's bytes as the key, ECB with PKCS7
            // padding, and a Base64 result. Null or empty text gives an empty string.
            byte[] key = Encoding.UTF8.GetBytes(token);
            using TripleDES tDESalg = TripleDES.Create();
            tDESalg.Mode = System.Security.Cryptography.CipherMode.ECB;
            tDESalg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            byte[] Iv = null;
            string encryptedText = string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                byte[] textBytes = Encoding.UTF8.GetBytes(text);
                using MemoryStream ms = new MemoryStream();
                using CryptoStream cs = new CryptoStream(ms, tDESalg.CreateEncryptor(key, Iv), CryptoStreamMode.Write);
                cs.Write(textBytes, 0, textBytes.Length);
                // Writes the padded final block. Reading ms before this would miss up to 8 bytes
                // of ciphertext.
                cs.FlushFinalBlock();
                encryptedText = Convert.ToBase64String(ms.ToArray());
            }
            return encryptedText;
        }

        #endregion

        #region AES128

        /// <summary>
        /// Returns Base64 of the AES-128-CBC PKCS7 ciphertext. Null input gives null, and so does
        /// any failure, including a null key or vector, because every exception is caught.
        /// </summary>
        public static string encryptAES128(string clearText, string secretKey, string initVector)
        {
            if (clearText == null)
            {
                return null;
            }

            try
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;


                byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(clearText);
                // The key text is padded with NULs to 16 characters and its UTF-8 bytes cut to 16.
                // For example, "abc" becomes 3 bytes plus 13 zero bytes. A 16-character key
                // containing one ñ encodes to 17 bytes and loses its last byte.
                byte[] passwordBytes = Encoding.UTF8.GetBytes(secretKey.PadRight(16, '\0'));

                // Pad/Truncate password to exactly 16 bytes
                if (passwordBytes.Length > 16)
                {
                    byte[] truncatedPasswordBytes = new byte[16];
                    System.Buffer.BlockCopy(passwordBytes, 0, truncatedPasswordBytes, 0, 16);
                    passwordBytes = truncatedPasswordBytes;
                }

                // The IV gets the same pad-and-cut treatment, so encryption and decryption must
                // pass identical strings to get matching bytes.
                byte[] vectorBytes = Encoding.UTF8.GetBytes(initVector.PadRight(16, '\0'));
                if (vectorBytes.Length > 16)
                {
                    byte[] truncatedVectorBytes = new byte[16];
                    System.Buffer.BlockCopy(vectorBytes, 0, truncatedVectorBytes, 0, 16);
                    vectorBytes = truncatedVectorBytes;
                }

                aes.Key = passwordBytes;
                aes.IV = vectorBytes;

                ICryptoTransform encryptor = aes.CreateEncryptor();
                byte[] encryptedText = encryptor.TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);

                return Convert.ToBase64String(encryptedText);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reverses encryptAES128 with the same key and IV derivation. Bad Base64 or a padding
        /// error from a wrong key or IV ends in the catch and returns null. The plaintext bytes are
        /// decoded as UTF-8.
        /// </summary>
        public static string decryptAES128(string data, string secretKey, string initVector)
        {
            if (data == null)
            {
                return null;
            }

            try
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                byte[] bytesToBeDecrypted = Convert.FromBase64String(data);

                byte[] passwordBytes = Encoding.UTF8.GetBytes(secretKey.PadRight(16, '\0'));

                // Pad/Truncate password to exactly 16 bytes
                if (passwordBytes.Length > 16)
                {
                    byte[] truncatedPasswordBytes = new byte[16];
                    System.Buffer.BlockCopy(passwordBytes, 0, truncatedPasswordBytes, 0, 16);
                    passwordBytes = truncatedPasswordBytes;
                }

                byte[] vectorBytes = Encoding.UTF8.GetBytes(initVector.PadRight(16, '\0'));
                if (vectorBytes.Length > 16)
                {
                    byte[] truncatedVectorBytes = new byte[16];
                    System.Buffer.BlockCopy(vectorBytes, 0, truncatedVectorBytes, 0, 16);
                    vectorBytes = truncatedVectorBytes;
                }

                aes.Key = passwordBytes;
                aes.IV = vectorBytes;
                ICryptoTransform decryptor = aes.CreateDecryptor();
                byte[] decryptedBytes = decryptor.TransformFinalBlock(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);

                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion



        /// <summary>
        /// Adds one to every UTF-8 byte and prefixes "433", so "abc" becomes "433bcd".
        /// </summary>
        public static string obfuscateStr(string text) {            
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++){
                bytes[i]++;
            }            
            return "433" + Encoding.UTF8.GetString(bytes);            
        }

        /// <summary>
        /// Drops the first three characters whatever they are, then subtracts one from each byte,
        /// so "433bcd" gives "abc". Input shorter than three characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string deObfuscateStr(string text) {
            text = text.Substring(3);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i]--;
            }
            return Encoding.UTF8.GetString(bytes);  
        }
    }


}
