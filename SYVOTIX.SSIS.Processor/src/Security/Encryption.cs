/*
 * Encrypts and decrypts UTF-16 text with TripleDES, carrying the ciphertext around as a string
 * built by decoding its bytes as UTF-16. GenerateKey encrypts machine info under a newly generated
 * key and IV and packs ciphertext, key and IV into one "##"-separated string of base64 parts.
 * VerifyKey unpacks that string, decrypts with the embedded key and IV and compares the result
 * with the machine info it is given. Everything is static, and the only state passed between calls
 * is the key string itself.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Management;

namespace SYVOTIX.SSIS.Processor.Security
{
    public class Encryption
    {
        #region Methods

        /// <summary>
        /// Uses the provider's own randomly generated key and IV and hands them back through the
        /// out parameters, since decryption is impossible without them; the ciphertext bytes are
        /// returned decoded as UTF-16.
        /// </summary>
        public static string EncryptData(string data, out byte[] desKey, out byte[] desIV)
        {
            // Create a memory stream.
            MemoryStream ms = new MemoryStream();


            // Create a byte array of the data we want to encrypt.
            Byte[] inputByteArray = (new UnicodeEncoding()).GetBytes(data);

            // create an instance of TrippleDES encryption service provider
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            // Creata a CryptoStream using the memory stream and the CSP TripleDESCryptoServiceProvider  
            // transform
            CryptoStream cs = new CryptoStream(ms,
                            des.CreateEncryptor(),
                            CryptoStreamMode.Write);

            // Set the out parameters
            desKey = des.Key;
            // Key and IV come from the same provider whose encryptor is already bound, so they are
            // the values this stream encrypts with.
            desIV = des.IV;

            // Write the byte array into the crypto stream
            // (It will end up in the memory stream)
            cs.Write(inputByteArray, 0, inputByteArray.Length);

            // Close the crypto stream (or do FlushFinalBlock).
            // This will tell it that we have done our Encryption and
            // there is no more data coming in, 
            // and it is now a good time to
            // apply the padding and finalize the encryption process.
            cs.Close();

            // Close the memory stream.
            ms.Close();

            // Return the encrypted data as a string.
            return (new UnicodeEncoding()).GetString(ms.ToArray());
        }

        /// <summary>
        /// Same steps as the overload above, but with a caller-supplied key and IV, so equal inputs
        /// give equal output.
        /// </summary>
        public static string EncryptData(byte[] desKey, byte[] desIV, string data)
        {
            // Create a memory stream.
            MemoryStream ms = new MemoryStream();

            // Create a byte array of the data we want to encrypt.
            Byte[] inputByteArray = (new UnicodeEncoding()).GetBytes(data);

            // create an instance of TrippleDES encryption service provider
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            // Creata a CryptoStream using the memory stream and the CSP TripleDESCryptoServiceProvider  
            // transform
            CryptoStream cs = new CryptoStream(ms,
                            des.CreateEncryptor(desKey, desIV),
                            CryptoStreamMode.Write);


            // Write the byte array into the crypto stream
            // (It will end up in the memory stream)
            cs.Write(inputByteArray, 0, inputByteArray.Length);

            // Close the crypto stream (or do FlushFinalBlock).
            // This will tell it that we have done our Encryption and
            // there is no more data coming in, 
            // and it is now a good time to
            // apply the padding and finalize the encryption process.
            cs.Close();

            // Close the memory stream.
            ms.Close();

            // Return the encrypted data as a string.
            return (new UnicodeEncoding()).GetString(ms.ToArray());
        }


        /// <summary>
        /// Reverses EncryptData by turning the string back into UTF-16 bytes, running them through
        /// a decryptor with the given key and IV, and decoding the plaintext as UTF-16. A wrong key
        /// or IV, or damaged input, can surface as an exception when Close finalizes the last
        /// block.
        /// </summary>
        public static string DecryptData(string data, byte[] desKey, byte[] desIV)
        {
            // Create a memory stream.
            MemoryStream ms = new MemoryStream();


            // Create a byte array of the data we want to decrypt.
            Byte[] inputByteArray = (new UnicodeEncoding()).GetBytes(data);

            // create an instance of TrippleDES decryption service provider
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            // Creata a CryptoStream using the memory stream and the CSP TripleDESCryptoServiceProvider  
            // transform
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(desKey, desIV),
                    CryptoStreamMode.Write);

            // Write the inputByteArray into the crypto stream
            // (It will end up in the memory stream)
            cs.Write(inputByteArray, 0, inputByteArray.Length);


            // Close the crypto stream (or do FlushFinalBlock).
            // This will tell it that we have done our Decryption and
            // there is no more data coming in, 
            // and it is now a good time to
            // finalize the decryption process.
            cs.Close();

            // Close the memory stream.
            ms.Close();

            // Return the decrypted data as a string.
            return (new UnicodeEncoding()).GetString(ms.ToArray());

        }

        /// Generates a key from the machine info and returns it.
        public static string GenerateKey(string machineInfo)
        {
            byte[] desKey;
            byte[] desIV;
            // Each call gets a fresh random key and IV, so the same machineInfo yields a different
            // key string every time.
            string encrMachineInfo = EncryptData(machineInfo, out desKey, out desIV);

            // Parts are base64(ciphertext string as UTF-16), base64(key) and base64(IV); '#' is
            // not a base64 character, so the separators cannot clash with the parts.
            string newKey = Convert.ToBase64String((new UnicodeEncoding()).GetBytes(encrMachineInfo)) + "##" + 
                            Convert.ToBase64String(desKey) + "##" + Convert.ToBase64String(desIV);

            return newKey;
        }


        ///Verifies a key against the machine info
        public static bool VerifyKey(string oldKey, string machineInfo)
        {
            string decrMachineInfo = string.Empty;

            try
            {
                // If no separator exists, idx1 is -1 and the Substring below throws, which the
                // catch turns into a false result.
                int idx1 = oldKey.IndexOf("##");
                // Searching from idx1 + 2 skips past the first separator's two characters.
                int idx2 = oldKey.IndexOf("##", idx1 + 2);



                // Example: for "AAA##BB##CC", idx1 = 3 and idx2 = 7, giving "AAA", "BB" (start 5,
                // length 2) and "CC" (start 9, length 2).
                string part1 = oldKey.Substring(0, idx1);
                string part2 = oldKey.Substring(idx1 + 2, idx2 - idx1 - 2);
                string part3 = oldKey.Substring(idx2 + 2, oldKey.Length - idx2 - 2);


                byte[] desKey = Convert.FromBase64String(part2);
                byte[] desIV = Convert.FromBase64String(part3);

                byte[] encrMachineInfo = Convert.FromBase64String(part1);


                // Undoes GenerateKey's base64-over-UTF-16 wrapping to recover the ciphertext
                // string before decrypting it.
                decrMachineInfo = Encryption.DecryptData((new UnicodeEncoding()).GetString(encrMachineInfo), desKey, desIV);
            }
            catch (Exception)
            {
            }

            // Any parsing, base64 or decryption failure is swallowed, leaving the initial empty
            // value to be compared instead.
            return decrMachineInfo.Equals(machineInfo);
        }

        #endregion
    }
}
