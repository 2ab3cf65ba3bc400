/*
 * Converts Int32 values to and from lowercase base-36 text, with an optional leading minus sign.
 */
using System;

namespace ElteVan.Mimicry.Utility.Serialization
{
    public static class Base36
    {
        const int BitsInNumber = 32;    // Int32
        const int Base = 36;            // 0-9A-Z
        const string Digits = "0123456789abcdefghijklmnopqrstuvwxyz";

        public static string ToBase36(int number)
        {
            if (number == 0) return "0";

            int index = BitsInNumber - 1;
            int currentNumber = Math.Abs(number);
            char[] charArray = new char[BitsInNumber];

            // Digits are written from the right end of a 32-char buffer, which is long enough for
            // any Int32 in base 36; e.g. 71 gives 71 % 36 = 35 → 'z', then 1 → '1', so "1z".
            while (currentNumber != 0)
            {
                int remainder = currentNumber % Base;
                charArray[index--] = Digits[remainder];
                currentNumber /= Base;
            }

            string result = new string(charArray, index + 1, BitsInNumber - index - 1);
            if (number < 0)
            {
                result = "-" + result;
            }

            return result;
        }

        public static int FromBase36(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return 0;
            }

            // Lowercasing lets uppercase input parse. A '-' counts only as the first character;
            // anywhere else it is rejected as an invalid digit.
            number = number.ToLowerInvariant();

            int result = 0;
            int multiplier = 1;

            // Reads from the last character, scaling each digit by 36 to the power of its
            // position: "-1z" gives 35 + 1*36 = 71, then the sign makes it -71.
            for (int i = number.Length - 1; i >= 0; i--)
            {
                char c = number[i];

                if (i == 0 && c == '-')
                {
                    result = -result;
                    break;
                }

                int digit = Digits.IndexOf(c);
                if (digit == -1)
                {
                    throw new ArgumentException("Invalid character in the base 36 system number", "number");
                }

                result += digit * multiplier;
                multiplier *= Base;
            }

            return result;
        }
    }
}
