/*
 * Static helpers that turn numbers into short display strings. Both round to an integer string and
 * use its digit count to choose a suffix: StringUnitSix keeps up to six digits with a thousands
 * comma, and StringUnit keeps three significant digits followed by a letter unit from the unit
 * table.
 */
using System.Collections.Generic;
using UnityEngine;

public class Conversion : MonoBehaviour {

    /// <summary>
    /// One suffix per group of three digits; index 0 is for values under 1000, and the 41 entries
    /// cover up to 123 digits.
    /// </summary>
    static string[] unit = {
        "", "k", "M", "B", "T","aa","bb","cc","dd","ee","ff","gg","hh","ii","jj",
        "kk","ll","mm","nn","oo","pp","qq","rr","ss","tt","uu","vv","ww","xx","yy",
        "zz", "AA","BB","CC","DD","EE","FF","GG","HH","II","JJ"
    };

    public static string StringUnitSix(float v)
    {
        string valueOut;
        if (v > 0)
        {
            // "0" rounds to a whole number with no separators, so string length equals digit
            // count; one that rounds to 0 gives "0".
            valueOut = v.ToString("0");
        }
        else
        {
            valueOut = "0";
        }

        if (valueOut.Length <= 3)
        {
            return valueOut;
        }
        else if (valueOut.Length <= 6)
        {
            return valueOut.Insert(valueOut.Length - 3, ",");
        }
        else if (valueOut.Length <= 9)
        {
            // Each later band drops three more digits and then adds a comma: 1234567 has 7 digits,
            // loses 567 and becomes 1,234K.
            valueOut = valueOut.Remove((valueOut.Length - 3), 3);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "K";
        }
        else if (valueOut.Length <= 12)
        {
            valueOut = valueOut.Remove(valueOut.Length - 6, 6);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "M";
        }
        else if (valueOut.Length <= 15)
        {
            valueOut = valueOut.Remove(valueOut.Length - 9, 9);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "G";
        }
        else if (valueOut.Length <= 18)
        {
            valueOut = valueOut.Remove(valueOut.Length - 12, 12);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "T";
        }
        else if (valueOut.Length <= 21)
        {
            valueOut = valueOut.Remove(valueOut.Length - 15, 15);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "P";
        }
        else if (valueOut.Length <= 24)
        {
            valueOut = valueOut.Remove(valueOut.Length - 18, 18);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "E";
        }
        else if (valueOut.Length <= 27)
        {
            valueOut = valueOut.Remove(valueOut.Length - 21, 21);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "Z";
        }
        else if (valueOut.Length <= 30)
        {
            valueOut = valueOut.Remove(valueOut.Length - 24, 24);
            valueOut = valueOut.Insert(valueOut.Length - 3, ",");
            return valueOut + "Y";
        }
        else
        {
            // Beyond 30 digits the result is "0".
            return "0";
        }

    }


      /// <summary>
      /// 修改后的数值单位显示
      /// </summary>
      /// <param name="v"></param>
      /// <returns></returns>
      public static string StringUnit(double v)
    {
        string valueOut;
        // Values up to 0.9 print as "0"; above that, "##" rounds to at least one digit.
        if (v > 0.9f)
        {
            valueOut = v.ToString("##");
        }
        else
        {
            valueOut = "0";
        }
        int length = valueOut.Length;
         
        if (valueOut.Length <= 3)
        {
            return valueOut;
        }
        else if (valueOut.Length <= unit.Length * 3)
        {
            // multi counts whole groups of three digits, and other counts the leading digits left
            // over, which decide where the decimal point goes.
            int multi = valueOut.Length / 3;//第几位换角标
            int other = valueOut.Length % 3;
            if (other == 1)
            {
                // With one leading digit, three digits are kept with a point after the first, and
                // a single trailing zero is dropped: 1200 keeps 120, becomes 1.20, then 1.2k;
                // 1234567 gives 1.23M.
                valueOut = valueOut.Remove(valueOut.Length - (3 * multi) + 2, 3 * multi - 2);
                valueOut = valueOut.Insert(1, ".");
                if (valueOut.EndsWith("0"))
                    valueOut = valueOut.Remove(valueOut.Length - 1, 1);

            }
            else if (other == 2)
            {
                // Two leading digits: 12345 keeps 123 and becomes 12.3k.
                valueOut = valueOut.Remove(valueOut.Length - (3 * multi) + 1, 3 * multi - 1);
                valueOut = valueOut.Insert(2, ".");
            }
            else
            {
                // A full group: 123456 keeps 123 and becomes 123k.
                valueOut = valueOut.Remove(valueOut.Length - (3 * multi) + 3, 3 * multi - 3);
            }

            // The unit index is (digits - 1) / 3, so 4 to 6 digits pick k and 7 to 9 pick M.
            return valueOut + unit[((length - 1) / 3)];
        }
        else
            return "0";

    }
}
