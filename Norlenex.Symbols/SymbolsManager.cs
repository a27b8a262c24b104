/*
 * Turns tagged label text into lists of Symbol objects, and turns each symbol into a bitmap.
 * GetSymbolsWithSerialNumber finds the first serial-number tag, emits it as one SerialNumber
 * symbol and passes the text on either side to GetSymbols. GetSymbols reads symbol tags split on
 * '-' and hands the remaining text to GetTextSymbols. GetDisplaySymbols then replaces the serial
 * number with its value for one page. GetImageSource picks a picture for each type: a packaged
 * image, a cached resized copy of a custom image, or a rendered BarCodeView. The static _maxIndex
 * map is filled once in the static constructor and bounds the numbered sets for both listing and
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Utils;
using Norlenex.Symbols.ViewModels;
using System.Drawing;
using Norlenex.BarCodes;
using System.IO;
using System.Globalization;

namespace Norlenex.Symbols
{
    public class SymbolsManager
    {
        static SymbolsManager()
        {
            // Only types listed here are numbered picker sets. IsValidImageSymbol refuses an index
            // of any other type but Image and BarCode.
            _maxIndex = new Dictionary<SymbolType, int>();
            // Each value is the highest index, counting from 1, so it is also the number of images
            // in that set; for example, Digital has 103.
            _maxIndex[SymbolType.ElectricitySymbol] = 64;
            _maxIndex[SymbolType.ElectricalSymbol] = 40;
            _maxIndex[SymbolType.Units] = 32;
            _maxIndex[SymbolType.Digital] = 103;
            _maxIndex[SymbolType.Mathematics] = 55;
            _maxIndex[SymbolType.Brackets] = 46;
            _maxIndex[SymbolType.Punctuation] = 70;
            _maxIndex[SymbolType.Arrows] = 58;
            _maxIndex[SymbolType.Superscript] = 56;
            _maxIndex[SymbolType.Subscript] = 43;
            _maxIndex[SymbolType.Russian] = 66;
            _maxIndex[SymbolType.Pinyin] = 32;
            _maxIndex[SymbolType.Latin] = 48;
            _maxIndex[SymbolType.Tabulation] = 111;
        }

        /// <summary>
        /// Builds the picker list for one category. Common and Emoji come from their view models,
        /// and each numbered type gets one symbol per index. Any other type, such as Image or
        /// BarCode, yields an empty list.
        /// </summary>
        public static IEnumerable<Symbol> GetSymbols(SymbolType symbolType)
        {
            List<Symbol> symbols = new List<Symbol>();
            if (symbolType == SymbolType.Common)
            {
                // ToList returns a new list, so later additions to or removals from the common
                // list do not reach the returned sequence.
                return CommonSymbolListViewModel.Instance.Symbols.ToList();
            }
            else if (symbolType == SymbolType.Emoji)
            {
                return EmojisViewModel.Emojis;
            }
            else if (_maxIndex.ContainsKey(symbolType))
            {
                int minIndex = 1;
                int maxIndex = _maxIndex[symbolType];
                // Lists indices 1 to the map value, as IsValidImageSymbol accepts them, e.g. Units
                // (32) gives 01 to 32.
                for (int i = minIndex; i <= maxIndex; i++)
                {
                    string index = "";
                    // Indices under 100 are padded to two digits, so 5 gives "05" and 103 gives
                    // "103". This matches the Data that IsValidImageSymbol parses and the file
                    // name that GetImageSource builds.
                    if (i < 100)
                    {
                        index = i.ToString("00");
                    }
                    else
                    {
                        index = i.ToString();
                    }
                    Symbol symbol = new Symbol
                    {
                        SymbolType = symbolType,
                        Data = index
                    };
                    symbols.Add(symbol);
                }
            }
            return symbols;
        }

        /// <summary>
        /// Highest index for each numbered set; a type absent here has no numbered images.
        /// </summary>
        static Dictionary<SymbolType, int> _maxIndex;

        /// <summary>
        /// Filled on first read of SymbolTypes.
        /// </summary>
        static List<SymbolType> _symbolTypes;

        /// <summary>
        /// Holds every SymbolType value in declaration order. It is built on first read and the
        /// same list instance is returned afterwards, so a caller that edits it changes it for all
        /// later callers.
        /// </summary>
        public static List<SymbolType> SymbolTypes
        {
            get
            {
                if (_symbolTypes == null)
                {
                    _symbolTypes = new List<SymbolType>();
                    Array array = Enum.GetValues(typeof(SymbolType));
                    foreach (var item in array)
                    {
                        _symbolTypes.Add((SymbolType)item);
                    }
                }
                return _symbolTypes;
            }
        }

        /// <summary>
        /// Returns null for null or unparsable text. Enum.TryParse is case-sensitive here, so
        /// "Units" parses while "units" does not; numeric text also parses.
        /// </summary>
        public static SymbolType? TryPaseSymbolType(string text)
        {
            if (text == null)
            {
                return null;
            }
            SymbolType symbolType;
            if (Enum.TryParse(text, out symbolType))
            {
                return symbolType;
            }
            return null;
        }

        /// <summary>
        /// Every type except SerialNumber and Text counts as image-based, including Common and
        /// Emoji. GetSymbols uses this to decide whether a tag may become a non-text symbol.
        /// </summary>
        public static bool IsImageSymbolType(SymbolType symbolType)
        {
            return symbolType != SymbolType.SerialNumber && symbolType != SymbolType.Text;
        }

        /// <summary>
        /// Image and BarCode accept any argument, since their Data is a file name or bar code
        /// content rather than an index.
        /// </summary>
        public static bool IsValidImageSymbol(SymbolType symbolType, string arg)
        {
            if (symbolType == SymbolType.Image || symbolType == SymbolType.BarCode)
            {
                return true;
            }
            int index = 0;
            // Accepts 1 through the map value inclusive, e.g. "05" parses to 5, and Units accepts
            // 1 to 32. A type with no numbered set, such as Common or Emoji, accepts no index.
            if (int.TryParse(arg, out index))
            {
                // Zero and negatives fail here, so "00" and "-1" are refused even though they
                // parse.
                if (index <= 0)
                {
                    return false;
                }
                int maxIndex;
                return _maxIndex.TryGetValue(symbolType, out maxIndex) && index <= maxIndex;
            }
            return false;
        }

        /// <summary>
        /// Returns a bitmap for one symbol at a pixel size. Size is the target height for custom
        /// images and bar codes, and it selects the size folder for packaged images.
        /// </summary>
        public static BitmapImage GetImageSource(Symbol symbol, int size)
        {
            if (symbol.SymbolType == SymbolType.SerialNumber)
            {
                // One packaged picture stands for every serial number, whatever its range or size.
                Uri uri = new Uri("pack://application:,,,/Norlenex.Symbols;component/Themes/Images/Symbols/SerialNumber.png", UriKind.RelativeOrAbsolute);
                return new BitmapImage(uri);
            }
            if (symbol.SymbolType == SymbolType.Image)
            {
                // Custom images are cached per size. For example, Data "logo" at size 48 is read
                // from logo_48.bmp, which is created from logo.bmp in the same Images folder on
                // the first request.
                var savedPath = GetCustomImageFilePath(symbol, size);
                //如果已经保存，则直接读取图像
                if (!File.Exists(savedPath))
                {
                    //读取原始图片
                    var filePath = GetCustomImageFilePath(symbol);
                    // Both bitmaps are disposed once the scaled copy is written, and only the
                    // saved file is read back.
                    using (var original = ImageUtil.GetBitmap(filePath))
                    using (var resized = ScaleBitmap(original, size))
                    {
                        //保存缩放后的图片
                        resized.Save(savedPath);
                    }
                }
                return ImageUtil.GetImageSource(savedPath);
            }
            if (symbol.SymbolType == SymbolType.BarCode)
            {
                // The symbol must be a BarCode instance, as GetBarCode creates when parsing,
                // because its code system, text position and data drive the view.
                var barCode = symbol as BarCode;
                var barCodeVM = new BarCodeViewModel(barCode);
                // The view is never added to a window here; ImageUtil renders it to a bitmap, so
                // its size has to be set before that call.
                var barCodeView = new BarCodeView(barCodeVM);
                barCodeView.FontSize = GetBarCodeFontSize(size);
                // Large sizes leave a tenth of the height free, so size 80 gives height 72. Below
                // 64 the full size is used, so 48 gives 48.
                if (size >= 64)
                {
                    barCodeView.Height = size * 0.9;
                }
                else
                {
                    barCodeView.Height = size;
                }
                // The width comes from the view model's own length rather than from size, so the
                // image's width follows the bar code data.
                barCodeView.Width = barCodeVM.GetLength();
                return Utils.ImageUtil.GetBitmapImage(barCodeView);
            }
            else
            {
                // Any other type, including the numbered sets, maps to a packaged bmp by size, the
                // type's numeric value and Data. For example, size 32 and Data "05" give
                // Symbols/32/<type number>/05.bmp.
                Uri uri = new Uri(string.Format("pack://application:,,,/Norlenex.Symbols;component/Themes/Images/Symbols/{0}/{1}/{2}.bmp", size, (int)symbol.SymbolType, symbol.Data), UriKind.RelativeOrAbsolute);

                return new BitmapImage(uri);
            }
        }

        /// <summary>
        /// Picks the bar code text size with integer division. Sizes up to 24 give 8, 48 gives 16
        /// and 80 gives 20. At 64 the rule drops from a third to a quarter, so 63 gives 21 and 64
        /// gives 16.
        /// </summary>
        public static int GetBarCodeFontSize(int size)
        {
            if (size <= 24)
            {
                return 8;
            }
            else if (size >= 64)
            {
               return size / 4;
            }
            else
            {
                return size / 3;
            }
        }

        /// <summary>
        /// Keeps the aspect ratio with height equal to size. For example, a 200x100 bitmap at size
        /// 48 scales by 0.48 to 96x48.
        /// </summary>
        private static Bitmap ScaleBitmap(Bitmap bitmap, int size)
        {
            //根据高度比例缩放图像
            double scale = (double)size / bitmap.Height;
            int width = (int)Math.Round(bitmap.Width * scale);
            return ImageUtil.Resize(bitmap, width, size);
        }

        public static string GetCustomImageFilePath(Symbol symbol, int size)
        {
            string directory = GetCustomImageDirectory();
            return System.IO.Path.Combine(directory, symbol.Data + "_" + size + ".bmp");
        }

        public static string GetCustomImageFilePath(Symbol symbol)
        {
            string directory = GetCustomImageDirectory();
            return System.IO.Path.Combine(directory, symbol.Data + ".bmp");
        }

        public static string GetCustomImageDirectory()
        {
            // All custom images share one Images folder, so two symbols with the same Data share
            // one file.
            return System.IO.Path.Combine(GetTempDirectory(), "Images");
        }

        public static string GetTempDirectory()
        {
            // Custom images are kept under the user's LocalApplicationData folder, not beside the
            // program.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Norlenex", "TubeMarking", "Temp");
        }

        /// <summary>
        /// Parses symbol tags from left to right. Each tag runs from Symbol.SymbolStartSting to the
        /// next ']', and its body is split on '-' into a type name and arguments; text between tags
        /// becomes Text symbols. At the first tag that is missing, unclosed or invalid, everything
        /// from the current position to the end, later tags included, becomes text and parsing
        /// stops.
        /// </summary>
        public static List<Symbol> GetSymbols(string text)
        {
            List<Symbol> symbols = new List<Symbol>();
            if (text == null)
            {
                return symbols;
            }
            int index = 0;
            while (index < text.Length)
            {
                bool isOk = false;
                int start = text.IndexOf(Symbol.SymbolStartSting, index);
                int end = 0;
                Symbol symbol = null;
                if (start >= 0)
                {
                    // Searching from start finds the ']' that closes this tag, or -1 when there is
                    // none.
                    end = text.IndexOf("]", start);
                    if (end > 0)
                    {
                        int argStart = start + Symbol.SymbolStartSting.Length;
                        string arg = text.Substring(argStart, end - argStart);
                        // A body without '-' cannot name a type and an argument, so "Units05"
                        // fails.
                        if (arg.Contains("-"))
                        {
                            string[] pairs = arg.Split('-');
                            if (pairs.Length >= 2)
                            {
                                string symbolText = pairs[0];
                                SymbolType? type = TryPaseSymbolType(symbolText);
                                if (type != null)
                                {
                                    // SerialNumber and Text tags are never built here, so they end
                                    // parsing as text.
                                    if (IsImageSymbolType(type.Value))
                                    {
                                        if (type == SymbolType.BarCode)
                                        {
                                            // Bar codes skip the index check, and every piece
                                            // after the type name goes to GetBarCode.
                                            symbol = GetBarCode(pairs);
                                            isOk = true;
                                        }
                                        else if (IsValidImageSymbol(type.Value, pairs[1]))
                                        {
                                            // For example, the body "Units-05" gives a Units
                                            // symbol with Data "05", while "Units-33" fails
                                            // because Units stops at 32. Only pairs[1] is kept, so
                                            // extra pieces such as "-x" in "Units-05-x" are
                                            // dropped.
                                            symbol = new Symbol();
                                            symbol.SymbolType = type.Value;
                                            symbol.Data = pairs[1];
                                            isOk = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (!isOk)
                {
                    if (index >= text.Length)
                    {
                        break;
                    }
                    string lastText = text.Substring(index);
                    symbols.AddRange(GetTextSymbols(lastText));
                    break;
                }
                else
                {
                    // Text before the tag is emitted first, so symbols keep their order in the
                    // string.
                    if (start > index)
                    {
                        string textAhead = text.Substring(index, start - index);
                        symbols.AddRange(GetTextSymbols(textAhead));
                    }
                    symbols.Add(symbol);
                    // Resumes after the closing bracket; when that bracket is the last character,
                    // the loop ends with no trailing text symbol.
                    index = end + 1;
                }
            }
            return symbols;
        }

        private static BarCode GetBarCode(string[] args)
        {
            // args holds the type name, code system, text position and data pieces, in that order.
            // A tag that stops after the code system keeps the default position and has no data.
            BarCodeSystem barCodeSystem = BarCodeSystem.EAN_13;
            Enum.TryParse(args[1], out barCodeSystem);
            TextPosition textPosition = TextPosition.Bottom;
            if (args.Length > 2)
            {
                Enum.TryParse(args[2], out textPosition);
            }
            BarCode barCode = new BarCode
            {
                CodeSystem = barCodeSystem,
                TextPosition = textPosition
            };
            string data = string.Empty;
            // The data is rejoined with '-' because splitting the tag body broke it at every
            // hyphen, e.g. "BarCode-EAN_13-Bottom-12-34" gives data "12-34".
            for (int i = 3; i < args.Length; i++)
            {
                data += args[i];
                if (i < args.Length - 1)
                {
                    data += "-";
                }
            }
            barCode.Data = data;
            return barCode;
        }

        /// <summary>
        /// The symbols as printed on the page: the serial number becomes a Text symbol holding its
        /// value on that page.
        /// </summary>
        public static List<Symbol> GetDisplaySymbols(string text, int pageIndex)
        {
            // Only the first serial-number tag is recognized, so at most one symbol is replaced
            // per call.
            var symbols = SymbolsManager.GetSymbolsWithSerialNumber(text);
            List<Symbol> displaySymbols = new List<Symbol>();
            foreach (var symbol in symbols)
            {
                if (symbol.SymbolType == SymbolType.SerialNumber)
                {
                    // The replacement takes the serial number's place in the list, with GetText
                    // for pageIndex supplying its text.
                    displaySymbols.Add(new Symbol { SymbolType = SymbolType.Text, Data = symbol.GetText(pageIndex) });
                }
                else
                {
                    displaySymbols.Add(symbol);
                }
            }
            return displaySymbols;
        }

        /// <summary>
        /// Gives one Text symbol for each piece StringUtil.Split returns, in order; null gives an
        /// empty list.
        /// </summary>
        public static List<Symbol> GetTextSymbols(string text)
        {
            List<Symbol> symbols = new List<Symbol>();
            if (text == null)
            {
                return symbols;
            }
            var strs = StringUtil.Split(text);
            foreach (var str in strs)
            {
                Symbol symbol = new Symbol
                {
                    SymbolType = SymbolType.Text,
                    Data = str
                };
                symbols.Add(symbol);
            }
            return symbols;
        }

        /// <summary>
        /// Finds the first tag, running from Symbol.SerialNumberStartString to the next ']', whose
        /// body is a range such as "a=z", "A=Z" or "1=100", and splits the text around it. The
        /// pieces before and after the tag go through GetSymbols. Without such a tag the whole text
        /// goes to GetSymbols.
        /// </summary>
        public static List<Symbol> GetSymbolsWithSerialNumber(string text)
        {
            List<Symbol> symbols = new List<Symbol>();
            if (text == null)
            {
                return symbols;
            }
            int start = 0;
            int end = 0;
            bool isSerialNumber = false;
            Symbol serialNumberSymbol = null;
            int startIndex = 0;
            while (startIndex < text.Length)
            {
                start = text.IndexOf(Symbol.SerialNumberStartString, startIndex);
                if (start < 0)
                {
                    break;
                }
                // An unclosed tag stops the search, so no later serial tag is looked for.
                end = text.IndexOf("]", start);
                if (end <= 0)
                {
                    break;
                }
                int argStart = start + Symbol.SerialNumberStartString.Length;
                string arg = text.Substring(argStart, end - argStart);
                if (arg.Contains("="))
                {
                    // Only the first two parts are tested, while Data keeps the whole body.
                    string[] pairs = arg.Split('=');
                    if (pairs.Length >= 2)
                    {
                        // Letter ranges need one letter on each side, both in the same case, as in
                        // "a=z" or "B=F". "a=Z" fails here and again in the number test.
                        if (pairs[0].Length == 1 && pairs[1].Length == 1)
                        {
                            char startChar = pairs[0][0];
                            char endChar = pairs[1][0];
                            if (startChar >= 'a' && startChar <= 'z' && endChar >= 'a' && endChar <= 'z')
                            {
                                isSerialNumber = true;
                            }
                            else if (startChar >= 'A' && startChar <= 'Z' && endChar >= 'A' && endChar <= 'Z')
                            {
                                isSerialNumber = true;
                            }
                        }
                        // Otherwise both sides must be short numbers, as in "1=100".
                        if (!isSerialNumber && IsValidSerialNumber(pairs[0]) && IsValidSerialNumber(pairs[1]))
                        {
                            isSerialNumber = true;
                        }
                        if (isSerialNumber)
                        {
                            serialNumberSymbol = new Symbol();
                            serialNumberSymbol.SymbolType = SymbolType.SerialNumber;
                            serialNumberSymbol.Data = arg;
                            // Stops at the first valid range, leaving its position in start and
                            // end for the split below.
                            break;
                        }
                    }
                }
                // An invalid tag is skipped by one character, so the next search finds a later
                // start string.
                startIndex = start + 1;
            }
            if (isSerialNumber)
            {
                // start is 0 when the tag opens the text, and then no leading pieces are added.
                if (start > 0)
                {
                    string textAhead = text.Substring(0, start);
                    symbols.AddRange(GetSymbols(textAhead));
                }
                symbols.Add(serialNumberSymbol);
                // More than one character remains only when text follows the ']'; a length of 10
                // with end at 9 adds nothing.
                if (text.Length - end > 1)
                {
                    string lastText = text.Substring(end + 1);
                    symbols.AddRange(GetSymbols(lastText));
                }
            }
            else
            {
                symbols.AddRange(GetSymbols(text));
            }
            return symbols;
        }

        private static bool IsValidSerialNumber(string text)
        {
            if (text == null)
            {
                return false;
            }
            // Up to five characters, parsed as double with the invariant culture, as the
            // serial-number box checks them, so "99999", "1.5" or "-3" pass and "100000" fails.
            if (text.Length > 5)
            {
                return false;
            }
            double number = 0;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
