/*
 * Holds two static string helpers: DecryptString turns Base64 ciphertext into UTF-16 text using a
 * Rijndael key and IV derived by PasswordDeriveBytes, and StripSpecialChars swaps a fixed set of
 * characters for underscores.
 */
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;
namespace FTP_Client
{
    class Common
    {
        public static string DecryptString(string asString)
        {
            try
            {
                byte[] byCipherBytes = Convert.FromBase64String(asString);
                byte[] saltBytes = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                               0x00, 0x00, 0x00, 0x00, 0x00 };
                PasswordDeriveBytes derivedEncryptionKey = new 
                        PasswordDeriveBytes("", saltBytes);

                MemoryStream memStream = new MemoryStream();
                Rijndael rijndael = Rijndael.Create();

                // Key and IV come from consecutive GetBytes calls on one deriver, so the 32-byte
                // key must be drawn before the 16-byte IV; swapping the calls changes both values.
                rijndael.Key = derivedEncryptionKey.GetBytes(32);
                rijndael.IV = derivedEncryptionKey.GetBytes(16);

                CryptoStream cryptoStream = new CryptoStream(memStream,
                    rijndael.CreateDecryptor(), CryptoStreamMode.Write);

                cryptoStream.Write(byCipherBytes, 0, byCipherBytes.Length);
                // Closing flushes the final block and removes its padding; reading memStream
                // before this would miss the last bytes.
                cryptoStream.Close();
                
                byte[] byClearBytes = memStream.ToArray();

                return Encoding.Unicode.GetString(byClearBytes);
            }
            catch (Exception exDecrypt)
            {
                // Any failure, such as invalid Base64 or bad padding, returns the exception text
                // in place of the plaintext.
                return exDecrypt.Message;
            }
        }

        public static string StripSpecialChars(string input)
        {
            // Each listed character, the space included, becomes one underscore, so length is
            // kept: "my file#1.txt" gives "my_file_1.txt".
            return System.Text.RegularExpressions.Regex.Replace(input, @"[$%*&~@^!#' ]", "_");
        }
    }
}
