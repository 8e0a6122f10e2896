/*
 * Static helpers over cipher numbers: one looks up a cipher's name in a shared map, the other
 * checks that a list holds only ciphers from FSSL.ADH_ciphers.
 */
using System;
using System.Collections;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
    public class CipherUtil
    {
        private static IDictionary s_ciphersMap;
        private static IDictionary s_anonCiphersMap;

        /// <summary>
        /// Reads the key from s_ciphersMap and casts it with as, so a value that is not a string
        /// comes back as null.
        /// </summary>
        public static String cipherToString(int cipher)
        {
            return s_ciphersMap[cipher] as string;
        }

         
        /// <summary>
        /// Returns true only if every entry is found in FSSL.ADH_ciphers. With ADH {a,b}, the input
        /// {a,c} returns false at c. An empty array returns true, and a null array throws when its
        /// Length is read.
        /// </summary>
        public static bool anonCiphers(int[] cipher)
        {
            int[] adhCiphers = FSSL.ADH_ciphers;
            bool ok = false;
            int n = 0;
            int length = cipher.Length;
            while (n < length)
            {
                for (int adh = 0; adh < adhCiphers.Length; adh++)
                {
                    if (adhCiphers[adh] ==  cipher[n])
                        ok = true;
                }
                if (!ok)
                    return false;
                ok = false;
                n++;
            }
            return true;
        }
	 }
}
