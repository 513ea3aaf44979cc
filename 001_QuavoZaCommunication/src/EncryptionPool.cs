/*
 * Holds a fixed set of encryption keys addressed by integer index. It hands out one Encryption per
 * index, built with the pool's single algorithm on first request and reused after that. The key
 * table is filled once in the constructor and is only read later, while the cache of built
 * Encryption objects grows under a lock.
 */
using System;
using System.Collections.Generic;

namespace QuavoZa.Communication
{
    public class EncryptionPool : IEncryptionPool
    {
        private EncryptionAlgorithmEnum algorithm;
        public class EncryptionPoolConstructorArguments
        {
            public Int32[] KeyIndexes { get; set; }
            public Guid[] Keys { get; set; }
            public EncryptionAlgorithmEnum Algorithm { get; set; }
        }
        /// <summary>
        /// Unpacks the argument object into the array-based constructor, so both arrays and the
        /// algorithm follow the same rules there.
        /// </summary>
        public EncryptionPool(EncryptionPoolConstructorArguments selectEncryptionPoolConstructorArguments)
            : this(selectEncryptionPoolConstructorArguments.KeyIndexes, selectEncryptionPoolConstructorArguments.Keys, selectEncryptionPoolConstructorArguments.Algorithm)
        {
        }

        private Dictionary<int, Guid> keysByIndex = new Dictionary<int, Guid>();
        private Dictionary<int, Encryption> encryptionByIndex = new Dictionary<int, Encryption>();

        public EncryptionPool(int[] selectKeyIndexes, Guid[] selectKeys, EncryptionAlgorithmEnum selectAlgorithm)
        {
            algorithm = selectAlgorithm;

            // The arrays are paired by position, so KeyIndexes[i] gets Keys[i]. A repeated index
            // makes Dictionary.Add throw, a shorter Keys array throws IndexOutOfRangeException,
            // and extra keys are ignored.
            for (int i = 0; i < selectKeyIndexes.Length; i++)
            {
                keysByIndex.Add(selectKeyIndexes[i], selectKeys[i]);
            }
        }

        public Encryption GetEncryption(int selectKeyIndex)
        {
            lock (encryptionByIndex)
            {
                Encryption dest;
                if (encryptionByIndex.TryGetValue(selectKeyIndex, out dest))
                {
                    return dest;
                }
                // An index never given to the constructor throws KeyNotFoundException here, before
                // anything is cached; ContainsEncryptionKey can be checked first.
                dest = new Encryption(algorithm, keysByIndex[selectKeyIndex]);
                encryptionByIndex.Add(selectKeyIndex, dest);
                return dest;
            }
        }

        public bool ContainsEncryptionKey(int selectKeyIndex)
        {
            return keysByIndex.ContainsKey(selectKeyIndex);
        }
    }
}
