using System;
using System.Security.Cryptography;

namespace Jalsano.Framework
{
    public class SecureRandom
    {
        /// <summary>
        /// A random whole number from min up to max, both included.
        /// </summary>
        public int RandomValue(int min, int max)
        {
            byte[] bytes = new byte[4];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }
            return min + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(max - min + 1));
        }
    }
}
