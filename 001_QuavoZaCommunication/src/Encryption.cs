/*
 * Symmetric encryption keyed by a Guid. The constructor turns the Guid into a DES key folded to 8
 * bytes, a 16-byte Rijndael key, or no key for pass-through, and Encrypt writes a 16-byte IV in
 * front of the ciphertext, which Decrypt reads back. Static helpers derive a key Guid from a
 * phrase, derive a password hash by encrypting a fixed block with a phrase-derived key and IV,
 * compute MD5 checksums through one shared locked instance, and sign or verify with RSA over SHA1.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace QuavoZa.Communication
{
    public sealed class Encryption
    {
        /// <summary>
        /// Holds eight bytes for DES and sixteen for Rijndael; for PlainText it stays null, as does
        /// crypto.
        /// </summary>
        private byte[] key;
        private EncryptionAlgorithmEnum algorithm;

        private SymmetricAlgorithm crypto;

        #region GetPasswordHash
        /// <summary>
        /// One instance serves all callers. GetChecksum locks on lockMD5 because a HashAlgorithm
        /// instance holds state during ComputeHash and must not run on two threads at once.
        /// </summary>
        private static MD5 md5 = new MD5CryptoServiceProvider();
        private static object lockMD5 = new object();

        public static Guid GetPasswordHash(string selectPassword)
        {
            if (selectPassword == null)
            {
                throw new NullReferenceException("Password can not be null!");
            }

            Guid myKey = Encryption.KeyFromPhrase(selectPassword + "abcdefghikj01234567");
            Guid myIV = Encryption.KeyFromPhrase(selectPassword + "iv");

            Encryption myEncryption = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, myKey);
            // Encrypt returns the 16 IV bytes followed by the ciphertext, so copying from offset
            // 16 takes the first 16 ciphertext bytes as the hash.
            byte[] myHash = myEncryption.Encrypt(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, myIV);

            byte[] myBytes = new byte[16];
            Buffer.BlockCopy(myHash, 16, myBytes, 0, 16);
            return new Guid(myBytes);
        }

        public static Encryption FromAutheticationKey(string selectKey)
        {
            return new Encryption(EncryptionAlgorithmEnum.Rijndael_128, GetPasswordHash(selectKey));
        }
        #endregion GetPasswordHash

        public Encryption(EncryptionAlgorithmEnum selectAlgorithm, Guid selectKey)
        {
            this.algorithm = selectAlgorithm;

            switch (this.algorithm)
            {
                case EncryptionAlgorithmEnum.DESsingle:
                    this.key = new byte[8];
                    byte[] myKey = selectKey.ToByteArray();
                    for (int i = 0; i < 8; i++ )
                    {
                        // Folds the 16 Guid bytes into 8 by XORing byte i with byte i + 8; the XOR
                        // of two bytes always fits in a byte.
                        this.key[i] = Convert.ToByte(myKey[i] ^ myKey[i + 8]);
                    }
                    this.crypto = new DESCryptoServiceProvider();
                    break;
                case EncryptionAlgorithmEnum.Rijndael_128:
                    this.key = selectKey.ToByteArray();
                    this.crypto = new RijndaelManaged();
                    break;
                // Key and crypto stay null here; Encrypt and Decrypt return before they would use
                // them.
                case EncryptionAlgorithmEnum.PlainText:
                    break;
            }
        }

        public byte[] Encrypt(byte[] data)
        {
            // A new random Guid supplies a fresh IV for every call.
            return Encrypt(data, Guid.NewGuid());
        }

        public byte[] Encrypt(byte[] data, Guid selectIV)
        {
            if (this.algorithm == EncryptionAlgorithmEnum.PlainText)
            {
                // Returns the same array, not a copy, unlike the PlainText path in Decrypt.
                return data;
            }

            byte[] vIVByteArray = selectIV.ToByteArray();
            ICryptoTransform transform = this.crypto.CreateEncryptor(this.key, vIVByteArray);
            byte[] vEncrypted = transform.TransformFinalBlock(data, 0, data.Length);

            byte[] myRetVal = new byte[vIVByteArray.Length + vEncrypted.Length];

            // Guid.ToByteArray always yields 16 bytes, so the fixed count matches the IV length.
            Buffer.BlockCopy(vIVByteArray, 0, myRetVal, 0, 16);
            Buffer.BlockCopy(vEncrypted, 0, myRetVal, 16, vEncrypted.Length);

            return myRetVal;
        }

        public byte[] Decrypt(byte[] data)
        {
            return this.Decrypt(data, 0, data.Length);
        }

        public byte[] Decrypt(byte[] data, int offset, int length)
        {
            if (this.algorithm == EncryptionAlgorithmEnum.PlainText)
            {
                byte[] plain = new byte[length];
                Buffer.BlockCopy(data, offset, plain, 0, length);
                return plain;
            }

            // The first 16 bytes of the range are the IV written by Encrypt. A range shorter than
            // 16 bytes leaves a negative count for TransformFinalBlock, which then throws.
            byte[] vIVByteArray = new byte[16];
            Buffer.BlockCopy(data, offset, vIVByteArray, 0, 16);

            ICryptoTransform transform = this.crypto.CreateDecryptor(this.key, vIVByteArray);
            return transform.TransformFinalBlock(data, 16+offset, length-16);
        }

        /// <summary>
        /// A null or empty phrase gives Guid.Empty. Longer UTF-8 input is folded by XORing the last
        /// byte into positions 0 to 14 in turn and dropping it, so position 15 never takes a folded
        /// byte: 18 bytes fold byte 17 into 0 and byte 16 into 1. Shorter input repeats cyclically
        /// because the padding also reads bytes it has just appended: abc becomes abcabcabcabcabca.
        /// </summary>
        public static Guid KeyFromPhrase(string selectPhrase)
        {
            if (String.IsNullOrEmpty(selectPhrase))
            {
                return Guid.Empty;
            }

            List<byte> myBytes = new List<byte>(Encoding.UTF8.GetBytes(selectPhrase));
            int ix = 0;

            while (myBytes.Count > 16)
            {
                myBytes[ix] = Convert.ToByte(myBytes[ix] ^ myBytes[myBytes.Count - 1]);
                myBytes.RemoveAt(myBytes.Count - 1);

                ix++;
                if (ix == 15)
                {
                    ix = 0;
                }
            }

            ix = 0;
            while (myBytes.Count < 16)
            {
                myBytes.Add(myBytes[ix]);
                ix++;
            }

            return new Guid(myBytes.ToArray());
        }

        #region checksum
        public static Guid GetChecksum(byte[] data)
        {
            lock(lockMD5)
            {
                // The 16 MD5 bytes become the Guid's bytes unchanged.
                return new Guid(md5.ComputeHash(data));
            }         
        }
        #endregion checksum

        #region Signature
        public static byte[] SignData(byte[] data, byte[] privateKey)
        {
            using (System.Security.Cryptography.RSACryptoServiceProvider oRSA = new System.Security.Cryptography.RSACryptoServiceProvider())
            {
                // The keys are CSP key blobs: signing needs one that holds the private parameters,
                // and verifying needs at least the public ones.
                oRSA.ImportCspBlob(privateKey);
                return oRSA.SignData(data, new System.Security.Cryptography.SHA1CryptoServiceProvider());
            }
        }

        public static bool VerifySignature(byte[] data, byte[] signature, byte[] publicKey)
        {
            using (System.Security.Cryptography.RSACryptoServiceProvider oRSA = new System.Security.Cryptography.RSACryptoServiceProvider())
            {
                oRSA.ImportCspBlob(publicKey);
                return oRSA.VerifyData(data, new System.Security.Cryptography.SHA1CryptoServiceProvider(), signature);
            }
        }
        #endregion Signature
    }
}
