  /*
   * Holds a symbol's type and data string and turns them into text: plain text as its data, a
   * serial number as its own markup or as its value for a given page, and any other type as markup
   * with its numeric type. GetMaxLengthText gives the text a symbol is measured by, which for
   * serial numbers comes from the second data field.
   */
  using System;
  using System.Globalization;

  namespace Norlenex.Symbols
  {
    public class Symbol
    {
      /// <summary>
      /// Markup openers; every markup string GetText builds with them ends with "]".
      /// </summary>
      public static readonly string SymbolStartSting = "[/norlenex|f|";
      public static readonly string SerialNumberStartString = "[/norlenex|s|";


      public SymbolType SymbolType { get; set; }

      public string Data { get; set; }

      public virtual string GetText(int? pageIndex = null)
      {
        if (SymbolType == SymbolType.SerialNumber)
        {
          if (pageIndex != null)
          {
            // Serial data has '='-separated fields: the start, a second value and an optional
            // range pattern that defaults to "0-999".
            string[] datas = Data.Split('=');
            string start = datas[0];

            double num;
            // The start is read with the invariant culture, as the serial-number box checks it, so
            // "1.5" is one and a half on every system.
            if (double.TryParse(start, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
            {
              string range = datas.Length >= 3 ? datas[2] : "0-999";
              string numStr = range.Split('-')[0];
              // Decimal ranges step by a tenth or a hundredth per page: start 1.5 with "0.0-99.0"
              // on page 3 gives "1.8".
              if (range == "0.0-99.0")
              {
                return string.Format(CultureInfo.InvariantCulture, "{0:F1}", num + (pageIndex.Value * 0.1));
              }
              else if (range == "0.00-99.00")
              {
                return string.Format(CultureInfo.InvariantCulture, "{0:F2}", num + (pageIndex.Value * 0.01));
              }
              else
              {
                // Whole-number steps are zero-padded to the width of the range's lower bound: with
                // "000-999", start 7 on page 5 gives 12, padded to "012".
                string text = (num + pageIndex.Value).ToString(CultureInfo.InvariantCulture);
                if (text.Length < numStr.Length)
                {
                  int add = numStr.Length - text.Length;
                  for (int i = 0; i < add; i++)
                  {
                    text = "0" + text;
                  }
                }
                return text;
              }
            }
            else
            {
              // A non-numeric start advances its first character by the page index, so "A" on page
              // 2 gives "C"; the start needs at least one character.
              return ((char)(start[0] + pageIndex.Value)).ToString();
            }
          }
          else
          {
            return SerialNumberStartString + Data + "]";
          }
        }
        else if (SymbolType == SymbolType.Text)
        {
          return Data;
        }
        else
        {
          return SymbolStartSting + (int)SymbolType + "-" + Data + "]";
        }
      }

      public string GetMaxLengthText()
      {
        if (SymbolType == SymbolType.SerialNumber)
        {
          string[] datas = Data.Split('=');
          string start = datas[0];

          string range = datas.Length >= 3 ? datas[2] : "0-999";
          string numStr = range.Split('-')[0];

          double num;
          if (double.TryParse(start, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
          {
            // Uses the second field, padded the same way as page values, so a numeric start needs
            // at least two fields.
            string text = datas[1];
            if (text.Length < numStr.Length)
            {
              int add = numStr.Length - text.Length;
              for (int i = 0; i < add; i++)
              {
                text = "0" + text;
              }
            }
            return text;
          }
          else
          {
            return start[0].ToString();
          }
        }
        else if (SymbolType == SymbolType.Text)
        {
          return Data;
        }
        else
        {
          return GetText();
        }
      }
    }
  }
