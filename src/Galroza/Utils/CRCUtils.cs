using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Galroza.Utils
{
    /// <summary>
    /// Generates an 32 bit CRC of a string, array of bytes and hash.
    /// </summary>
    public class CRCUtils
    {
        /// <summary>
        /// Case folding applied to a string before hashing; the string overloads without a Case use
        /// Upper, so "abc" and "ABC" give the same CRC.
        /// </summary>
        public enum Case
        {
            Upper,
            Lower,
            AsIs,
        }

        #region Constants.

        /// <summary>
        /// The bit-reversed CRC-32 polynomial, which matches the right-shifting table loop below.
        /// </summary>
        private const UInt32 Polynomial = 0xedb88320;
        /// <summary>
        /// Default starting register; a seed overload replaces it.
        /// </summary>
        private const UInt32 CRCSeed = 0xffffffff;
        private const UInt32 TableSize = 256;

        #endregion

        #region Data Members.

        /// <summary>
        /// One entry per possible low byte, built once by the static constructor before any
        /// Generate call.
        /// </summary>
        private static UInt32[] s_table;

        #endregion

        #region Constructor.

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static CRCUtils()
        {
            InitialiseTable();
        }

        #endregion
        
        #region Public Methods.

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static Int32 GenerateInt(string crcSource)
        {
            // In the default unchecked context the cast wraps: 0xFFFFFFFF becomes -1, so negative
            // results are normal.
            return (Int32)Generate(crcSource, Case.Upper);
        }

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <param name="stringCase">Case to compute the crc with</param>
        /// <returns>Returns the generated CRC.</returns>
        public static Int32 GenerateInt(string crcSource, Case stringCase )
        {
            return (Int32)Generate(crcSource, stringCase);
        }
        
        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <param name="seed">Non default seed for the crc computation.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static Int32 GenerateInt(string crcSource, int seed)
        {
            // The int seed is reinterpreted as unsigned: -1 becomes 0xFFFFFFFF, which equals the
            // default seed.
            return (Int32)Generate(crcSource, Case.Upper, (UInt32)seed);
        }

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static UInt32 Generate(string crcSource)
        {
            return Generate(crcSource, Case.Upper);
        }

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <param name="stringCase">Case to compute the crc with</param>
        /// <returns>Returns the generated CRC.</returns>
        public static UInt32 Generate(string crcSource, Case stringCase)
        {
            return Generate(crcSource, stringCase, CRCUtils.CRCSeed);
        }

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static UInt32 Generate(string crcSource, UInt32 seed)
        {
            return Generate(crcSource, Case.Upper, seed);
        }

        /// <summary>
        /// Calculates the CRC of the given string.
        /// </summary>
        /// <param name="crcSource">Source of the string to generate a CRC.</param>
        /// <param name="stringCase">Case to compute the crc with</param>
        /// <param name="seed">Non default seed for the crc computation.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static UInt32 Generate(string crcSource, Case stringCase, UInt32 seed)
        {
            // Null and empty input both return 0, which is also a possible CRC, so 0 alone does
            // not show that the input was empty.
            if (crcSource == null)
            {
                return 0;
            }
            if ( crcSource.Length == 0)
            {
                return 0;
            }

            // AsIs leaves the string unchanged.
            String modifiedSource = crcSource;
            if (stringCase == Case.Lower)
            {
                modifiedSource = modifiedSource.ToLower();
            }
            else if (stringCase == Case.Upper)
            {
                modifiedSource = modifiedSource.ToUpper();
            }

            UInt32 crc = seed;
            foreach (char charToBeChecked in modifiedSource)
            {
                // Only the low 8 bits of each UTF-16 char enter the table index, so 'A' (0x41) and
                // U+0141 give the same step.
                crc = (crc >> 8) ^ s_table[(charToBeChecked ^ crc) & 0xFF];
            }
            return crc;
        }

        /// <summary>
        /// Calculates the CRC of the given byte array.
        /// </summary>
        /// <param name="crcSource">Source of the bytes to generate a CRC.</param>
        /// <returns>Returns the generated CRC.</returns>
        public static UInt32 Generate(byte[] crcSource)
        {
            // Same rule as the string form: null and empty give 0. This overload always starts
            // from the default seed.
            if (crcSource == null)
            {
                return 0;
            }
            if (crcSource.Length == 0)
            {
                return 0;
            }

            UInt32 crc = CRCUtils.CRCSeed;
            foreach (byte charToBeChecked in crcSource)
            {
                // Identical step to the string loop, so an ASCII string hashed AsIs gives the same
                // CRC as its bytes.
                crc = (crc >> 8) ^ s_table[(charToBeChecked ^ crc) & 0xFF];
            }
            return crc;
        }

        /// <summary>
        /// Generates a unique hash for contents of a file
        /// </summary>
        /// <param name="path">The path to the file that needs to be hashed</param>
        /// <returns>The calculated hash</returns>
        public static string GenerateHashFromFile(string path)
        {
            // Returns 32 uppercase hex chars of MD5, not a CRC.
            string textToHash;
            // Latin-1 maps each byte to one char and back, so every byte of the file is hashed.
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");

            // With byte-order-mark detection off, a leading BOM is kept as ordinary chars and
            // hashed like any other bytes.
            using (StreamReader streamReader = new StreamReader(path, latin1, false))
            {
                textToHash = streamReader.ReadToEnd();
            }

            // Turns the chars back into the original file bytes, so the hash equals MD5 of the raw
            // file.
            byte[] inputBytes = latin1.GetBytes(textToHash);

            return GenerateHashFromData(inputBytes);
        }

        /// <summary>
        /// Generates a unique hash for contents of a file
        /// </summary>
        /// <param name="inputBytes">The data to be hashed</param>
        /// <returns>The calculated hash</returns>
        public static string GenerateHashFromData(byte[] inputBytes)
        {
            // Two uppercase hex digits per byte; MD5 gives 16 bytes, so the result is 32 chars.
            StringBuilder sb = new StringBuilder();

            using (System.Security.Cryptography.MD5 md5Hash = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                // Convert the input string to a byte array and compute the hash. 
                byte[] outputBytes = md5Hash.ComputeHash(inputBytes);
                
                // Create a new Stringbuilder to collect the bytes and create a string.
                for (int i = 0; i < outputBytes.Length; i++)
                {
                    sb.Append(outputBytes[i].ToString("X2"));
                }
            }

            return sb.ToString();
        }

        #endregion

        #region Helper Functions.

        /// <summary>
        /// Initialises the CRC table (done in constructor), this table is used to build up a CRC.
        /// </summary>
        private static void InitialiseTable()
        {
            // Allocate the table.
            CRCUtils.s_table = new UInt32[CRCUtils.TableSize];

            // Proccess each character value.
            for (UInt32 characterValue = 0; characterValue < CRCUtils.TableSize; ++characterValue)
            {
                // The loop shifts this byte's bits out one at a time, XOR-ing in the polynomial
                // each time a 1 bit leaves. For example, entry 128 (0x80) shifts seven zeros, then
                // a 1, giving exactly 0xEDB88320.
                UInt32 crc = characterValue;

                // Set out the crc bit pattern for this character.
                for (int i = 0; i < 8; ++i)
                {
                    if ((crc & 0x00000001) == 0)
                    {
                        crc = crc >> 1;
                    }
                    else
                    {
                        crc = (crc >> 1) ^ CRCUtils.Polynomial;
                    }
                }

                // Store the crc bitpattern for this character into the table
                CRCUtils.s_table[characterValue] = crc;
            }
        }
        #endregion
    }
}
