using System;

namespace SoldeRa.Utilities
{
    public class NumberUtilities
    {
        /// <summary>
        /// Gives the text when it is only digits and at most limit_char long, else "0".
        /// </summary>
        public static String validateInteger(String text, int limit_char)
        {
            if (text == null || text.Length == 0 || text.Length > limit_char)
            {
                return "0";
            }
            for (int loop = 0; loop < text.Length; ++loop)
            {
                if (text[loop] < '0' || text[loop] > '9')
                {
                    return "0";
                }
            }
            return text;
        }
    }
}
