/*
 * Encrypts and decrypts byte buffers with a TEA-family cipher that works on blocks of two 32-bit
 * words. A static key shared by all instances supplies the key words that an instance's own key
 * leaves out, so SetStaticKey should run before instances are built. Decrypt reverses TEA_Encrypt
 * only when it has the same key words and the same round count.
 */
using System;

namespace CaltaTor
{
    class Tea
    {
        #region  Const Settings
        private const uint CIPHER_DELTA = 0x9E3779B9;
        private static uint[] s_dwKey;
        #endregion

        /// <summary>
        /// Set static key, excute only once
        /// </summary>
        /// <param name="dwKey">4 integer Array key, must length 4</param>
        public static void SetStaticKey(uint[] dwKey)
        {
            // Always four words, so a key longer than four throws IndexOutOfRangeException.
            s_dwKey = new uint[4];
            for (int i = 0; i < dwKey.Length; i++)
            {
                s_dwKey[i] = dwKey[i];
            }
        }

        /// <summary>
        /// Set real key
        /// </summary>
        /// <param name="dwKey">4 integer Array member</param>
        public Tea(uint[] dwKey, uint uLoopCount)
        {
            this.uLoopCount = uLoopCount;
            // A null key leaves dwKey null, which makes both TEA_Encrypt and Decrypt return their
            // input unchanged.
            if (dwKey == null) return;

            //
            // Setup key
            //
            this.dwKey = s_dwKey == null ? new uint[4] : (uint[])s_dwKey.Clone();
            // Caller words fill the key from index 0; with a two-word key, words 2 and 3 come from
            // the static key.
            int i = 0;
            for (; i < dwKey.Length; i++)
            {
                this.dwKey[i] = dwKey[i];
            }
            // Also stores a new four-word static key for later instances when none was set.
            if (s_dwKey == null) s_dwKey = new uint[4];
            for (; i < 4; i++)
            {
                this.dwKey[i] = s_dwKey[i];
            }
        }

        private uint[] dwKey;
        private uint uLoopCount;
        /// <summary>
        /// TEA Encrypt Algorithm
        /// </summary>
        /// <param name="bufFrom">The plain text buffer</param>
        /// <returns>The cipher text buffer</returns>
        public byte[] TEA_Encrypt(byte[] bufFrom)
        {
            if (dwKey == null) { return bufFrom; }

            // Rounds up to whole words and then to an even word count, because each block is two
            // words: 5 bytes gives 2 words (8 bytes out), and 9 bytes gives 3, then 4 words (16
            // bytes out). Decrypt does not remove this padding.
            int dwCount = (bufFrom.Length + 3) / 4;
            if ((dwCount & 0x01) > 0) dwCount++;
            uint[] srcBuf = new uint[dwCount];
            srcBuf[dwCount - 1] = 0;
            Buffer.BlockCopy(bufFrom, 0, srcBuf, 0, bufFrom.Length);

            uint[] dwToBuf = new uint[dwCount];

            int indexCount = 0;
            while (indexCount < dwCount)
            {
                uint Y, Z, Sum;
                uint n = uLoopCount;
                Y = srcBuf[indexCount++];
                // Reads words indexCount and indexCount+1 but leaves indexCount at the block
                // start, so the two writes below store the block in place and advance to the next
                // block.
                Z = srcBuf[indexCount--];
                Sum = 0;
                while (n-- > 0)
                {
                    Y += (((Z << 4) ^ (Z >> 5)) + Z) ^ (Sum + dwKey[Sum & 3]);
                    Sum += CIPHER_DELTA;
                    Z += (((Y << 4) ^ (Y >> 5)) + Y) ^ (Sum + dwKey[(Sum >> 11) & 3]);
                }

                dwToBuf[indexCount++] = Y;
                dwToBuf[indexCount++] = Z;
            }

            byte[] decrypt = new byte[dwCount * 4];
            Buffer.BlockCopy(dwToBuf, 0, decrypt, 0, decrypt.Length);

            return decrypt;

        }
        /// <summary>
        /// TEA Decrypt Algorithm
        /// </summary>
        /// <param name="bufFrom">The cipher text buffer</param>
        /// <returns>The plain text buffer</returns>
        public byte[] Decrypt(byte[] bufFrom)
        {
            // Input whose length is not a multiple of 8 bytes is returned unchanged rather than
            // decrypted.
            if (dwKey == null || bufFrom.Length % 8 != 0) { return bufFrom; }

            int dwCount = bufFrom.Length / 4;
            uint[] srcBuf = new uint[dwCount];
            Buffer.BlockCopy(bufFrom, 0, srcBuf, 0, bufFrom.Length);

            uint[] dwToBuf = new uint[dwCount];

            int indexCount = 0;
            while (indexCount < dwCount)
            {
                uint y, z, sum;
                uint n = uLoopCount;
                y = srcBuf[indexCount++];
                z = srcBuf[indexCount--];
                sum = CIPHER_DELTA;
                // Starts from the sum that encryption reaches after uLoopCount rounds, since uint
                // multiplication wraps the same way the repeated additions do. It then undoes the
                // rounds in reverse order.
                sum *= uLoopCount;
                while (n-- > 0)
                {
                    z -= (((y << 4) ^ (y >> 5)) + y) ^ (sum + dwKey[(sum >> 11) & 3]);
                    sum -= CIPHER_DELTA;
                    y -= (((z << 4) ^ (z >> 5)) + z) ^ (sum + dwKey[sum & 3]);
                }

                dwToBuf[indexCount++] = y;
                dwToBuf[indexCount++] = z;
            }

            byte[] decrypt = new byte[dwCount * 4];
            Buffer.BlockCopy(dwToBuf, 0, decrypt, 0, decrypt.Length);
            return decrypt;
        }
    }
}
