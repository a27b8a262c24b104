using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// GS1 DataBar Omnidirectional (RSS-14), written from the symbology's rules, since ZXing has
    /// no writer for it. Text is the 13-digit item number; a 14th digit, when given, must be its
    /// check digit, which the symbol itself does not carry.
    /// </summary>
    public class RSS14Encoder : EncoderBase
    {
        /// <summary>
        /// The four widths of each finder pattern before its last module; the value of the pattern
        /// is its index.
        /// </summary>
        private static readonly int[][] FinderPatterns =
        {
            new[] { 3, 8, 2, 1 },
            new[] { 3, 5, 5, 1 },
            new[] { 3, 3, 7, 1 },
            new[] { 3, 1, 9, 1 },
            new[] { 2, 7, 4, 1 },
            new[] { 2, 5, 6, 1 },
            new[] { 2, 3, 8, 1 },
            new[] { 1, 5, 7, 1 },
            new[] { 1, 3, 9, 1 }
        };

        /// <summary>
        /// The groups of the outside characters (16 modules) and the inside characters (15
        /// modules): the first value of the group, the odd modules, the widest odd element, and
        /// the number of values of the even elements (outside) or of the odd elements (inside).
        /// </summary>
        private static readonly int[][] OutsideGroups =
        {
            new[] { 0, 12, 8, 1 },
            new[] { 161, 10, 6, 10 },
            new[] { 961, 8, 4, 34 },
            new[] { 2015, 6, 3, 70 },
            new[] { 2715, 4, 1, 126 }
        };

        private static readonly int[][] InsideGroups =
        {
            new[] { 0, 5, 2, 4 },
            new[] { 336, 7, 4, 20 },
            new[] { 1036, 9, 6, 48 },
            new[] { 1516, 11, 8, 81 }
        };

        public override bool[] Encode()
        {
            long value = long.Parse(this.GetItemNumber());
            long left = value / 4537077;
            long right = value % 4537077;
            int[][] characters =
            {
                GetCharacter((int)(left / 1597), true),
                GetCharacter((int)(left % 1597), false),
                GetCharacter((int)(right / 1597), true),
                GetCharacter((int)(right % 1597), false)
            };

            // Element i of character c weighs 3^(8c + i) modulo 79. The checksum picks both finder
            // patterns, skipping the combinations 0-8 and 8-0.
            int checksum = 0;
            int weight = 1;
            foreach (int width in characters.SelectMany(c => c))
            {
                checksum = (checksum + width * weight) % 79;
                weight = weight * 3 % 79;
            }
            if (checksum >= 8)
            {
                checksum++;
            }
            if (checksum >= 72)
            {
                checksum++;
            }
            int[] leftFinder = FinderPatterns[checksum / 9].Concat(new[] { 1 }).ToArray();
            int[] rightFinder = FinderPatterns[checksum % 9].Concat(new[] { 1 }).ToArray();

            // Each half reads from its outer edge: guard, outside character, finder, then the
            // inside character from the centre outward. The right half is the mirror image.
            List<int> widths = new List<int> { 1, 1 };
            widths.AddRange(characters[0]);
            widths.AddRange(leftFinder);
            widths.AddRange(characters[1].Reverse());
            widths.AddRange(characters[3]);
            widths.AddRange(rightFinder.Reverse());
            widths.AddRange(characters[2].Reverse());
            widths.AddRange(new[] { 1, 1 });

            // The symbol starts with the space of the left guard.
            List<bool> modules = new List<bool>();
            for (int i = 0; i < widths.Count; i++)
            {
                modules.AddRange(Enumerable.Repeat(i % 2 == 1, widths[i]));
            }
            return modules.ToArray();
        }

        /// <summary>
        /// The 13 digits that the symbol carries; throws when Text is not a 13-digit item number,
        /// or 14 digits that end in its check digit.
        /// </summary>
        private string GetItemNumber()
        {
            string text = this.Text ?? "";
            if ((text.Length != 13 && text.Length != 14) || !text.All(c => c >= '0' && c <= '9'))
            {
                throw new ArgumentException("RSS-14 takes a 13-digit item number.");
            }
            string itemNumber = text.Substring(0, 13);
            if (text.Length == 14 && text[13] - '0' != GetCheckDigit(itemNumber))
            {
                throw new ArgumentException("The 14th digit is not the item number's check digit.");
            }
            return itemNumber;
        }

        /// <summary>
        /// The GS1 check digit: the digits weigh 3 and 1 in turn, starting with 3 at the right.
        /// </summary>
        public static int GetCheckDigit(string itemNumber)
        {
            int sum = 0;
            for (int i = 0; i < itemNumber.Length; i++)
            {
                int digit = itemNumber[itemNumber.Length - 1 - i] - '0';
                sum += i % 2 == 0 ? digit * 3 : digit;
            }
            return (10 - sum % 10) % 10;
        }

        /// <summary>
        /// The eight element widths of a data character, odd and even elements in turn.
        /// </summary>
        private static int[] GetCharacter(int value, bool outside)
        {
            int[][] groups = outside ? OutsideGroups : InsideGroups;
            int[] group = groups.Last(g => g[0] <= value);
            int modules = outside ? 16 : 15;
            int oddModules = group[1];
            int oddWidest = group[2];
            int subsets = group[3];
            int rest = value - group[0];
            // Outside characters put the odd value first, inside characters the even value.
            int oddValue = outside ? rest / subsets : rest % subsets;
            int evenValue = outside ? rest % subsets : rest / subsets;
            int[] odd = GetWidths(oddValue, oddModules, 4, oddWidest, !outside);
            int[] even = GetWidths(evenValue, modules - oddModules, 4, 9 - oddWidest, outside);

            int[] widths = new int[8];
            for (int i = 0; i < 4; i++)
            {
                widths[2 * i] = odd[i];
                widths[2 * i + 1] = even[i];
            }
            return widths;
        }

        /// <summary>
        /// The widths of the elements that have the given value among all sets of that many
        /// elements summing to modules, none wider than maxWidth; with noNarrow false at least one
        /// element is one module wide.
        /// </summary>
        private static int[] GetWidths(int value, int modules, int elements, int maxWidth, bool noNarrow)
        {
            int[] widths = new int[elements];
            bool narrowSeen = false;
            int bar;
            for (bar = 0; bar < elements - 1; bar++)
            {
                int width = 1;
                int subValue;
                while (true)
                {
                    bool narrow = narrowSeen || width == 1;
                    subValue = Combinations(modules - width - 1, elements - bar - 2);
                    if (noNarrow && !narrow && modules - width - (elements - bar - 1) >= elements - bar - 1)
                    {
                        subValue -= Combinations(modules - width - (elements - bar), elements - bar - 2);
                    }
                    if (elements - bar - 1 > 1)
                    {
                        int lessValue = 0;
                        for (int widest = modules - width - (elements - bar - 2); widest > maxWidth; widest--)
                        {
                            lessValue += Combinations(modules - width - widest - 1, elements - bar - 3);
                        }
                        subValue -= lessValue * (elements - 1 - bar);
                    }
                    else if (modules - width > maxWidth)
                    {
                        subValue--;
                    }
                    value -= subValue;
                    if (value < 0)
                    {
                        break;
                    }
                    width++;
                }
                value += subValue;
                modules -= width;
                widths[bar] = width;
                narrowSeen = narrowSeen || width == 1;
            }
            widths[bar] = modules;
            return widths;
        }

        /// <summary>
        /// n choose r; 1 when n is below r.
        /// </summary>
        private static int Combinations(int n, int r)
        {
            int minDenominator = Math.Min(r, n - r);
            int maxDenominator = Math.Max(r, n - r);
            long result = 1;
            int j = 1;
            for (int i = n; i > maxDenominator; i--)
            {
                result *= i;
                if (j <= minDenominator)
                {
                    result /= j;
                    j++;
                }
            }
            for (; j <= minDenominator; j++)
            {
                result /= j;
            }
            return (int)result;
        }
    }
}
