/*
 * Tests the symbol layer: how each Symbol renders as plain text or a bracketed tag, how
 * SymbolsManager parses mixed strings back into symbols, how serial numbers give a value for each
 * page, what the picker lists, and how SerialNumberViewModel reacts to edits. Describe flattens a
 * symbol list into Type:Data pairs, so a whole parse result can be compared as one string. Two
 * tests change shared state, the thread culture and the common-symbols file, and restore it in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Norlenex.BarCodes;
using Norlenex.Symbols;
using Norlenex.Symbols.ViewModels;
using Utils;
using Xunit;

namespace Tests
{
    public class SymbolsTests
    {
        private static string Describe(IEnumerable<Symbol> symbols)
        {
            return string.Join(" ", symbols.Select(s => s.SymbolType + ":" + s.Data));
        }

        [Fact]
        public void SymbolsGiveTheirTokens()
        {
            BarCode barCode = new BarCode { CodeSystem = BarCodeSystem.EAN_13, TextPosition = TextPosition.Top, Data = "12-34" };

            Assert.Equal("ab", new Symbol { SymbolType = SymbolType.Text, Data = "ab" }.GetText());
            // Units, serial numbers and barcodes render as a bracketed tag ending in the symbol's
            // data, which GetSymbols reads back in the parsing tests.
            Assert.Equal("[/norlenex|f|3-05]", new Symbol { SymbolType = SymbolType.Units, Data = "05" }.GetText());
            Assert.Equal("[/norlenex|s|1=20=000-999]", new Symbol { SymbolType = SymbolType.SerialNumber, Data = "1=20=000-999" }.GetText());
            Assert.Equal("[/norlenex|f|16-11-2-12-34]", barCode.GetText());
        }

        [Fact]
        public void SerialNumberGivesItsValueOnEachPage()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Number formatting follows the thread culture, so the test pins the invariant culture
            // and restores the caller's culture afterwards.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Func<string, int, string> page = (data, index) => new Symbol { SymbolType = SymbolType.SerialNumber, Data = data }.GetText(index);

                // The value is the first part plus the page index in steps of its smallest shown
                // place: 7 + 5 gives 012, padded to the three-digit format; 1.5 + 3 × 0.1 gives
                // 1.8; 0.25 + 2 × 0.01 gives 0.27; and letters step too, so A + 2 gives C.
                Assert.Equal("012", page("7=99=000-999", 5));
                Assert.Equal("12", page("7=99=0-999", 5));
                Assert.Equal("6", page("5=9", 1));
                Assert.Equal("1.8", page("1.5=9.9=0.0-99.0", 3));
                Assert.Equal("0.27", page("0.25=0.99=0.00-99.00", 2));
                Assert.Equal("C", page("A=Z=A-Z", 2));

                // The start is entered with a dot whatever the locale.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("1.8", page("1.5=9.9=0.0-99.0", 3));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MaxLengthTextIsTheWidestForm()
        {
            // For digits the end value is padded to the format's width, so 99 with 000-999 gives
            // 099; the other cases give the start letter, the text itself or the full tag.
            Assert.Equal("099", new Symbol { SymbolType = SymbolType.SerialNumber, Data = "7=99=000-999" }.GetMaxLengthText());
            Assert.Equal("a", new Symbol { SymbolType = SymbolType.SerialNumber, Data = "a=z=a-z" }.GetMaxLengthText());
            Assert.Equal("x", new Symbol { SymbolType = SymbolType.Text, Data = "x" }.GetMaxLengthText());
            Assert.Equal("[/norlenex|f|3-05]", new Symbol { SymbolType = SymbolType.Units, Data = "05" }.GetMaxLengthText());
        }

        [Fact]
        public void TagsParseIntoSymbols()
        {
            BarCode barCode = new BarCode { CodeSystem = BarCodeSystem.EAN_13, TextPosition = TextPosition.Top, Data = "12-34" };

            // Text outside tags becomes Text symbols and each tag becomes one typed symbol, so A,
            // a units tag, the barcode tag and B give four.
            List<Symbol> symbols = SymbolsManager.GetSymbols("A[/norlenex|f|3-32]" + barCode.GetText() + "B");

            Assert.Equal("Text:A Units:32 BarCode:12-34 Text:B", Describe(symbols));
            BarCode parsed = Assert.IsType<BarCode>(symbols[2]);
            Assert.Equal(BarCodeSystem.EAN_13, parsed.CodeSystem);
            Assert.Equal(TextPosition.Top, parsed.TextPosition);
            Assert.Equal(barCode.GetText(), parsed.GetText());
            // A tag with no text position keeps the default position and has no data.
            Assert.Equal("[/norlenex|f|16-12-1-]", SymbolsManager.GetSymbols("[/norlenex|f|16-12]").Single().GetText());
        }

        [Theory]
        [InlineData("a[/norlenex|f|3-33][/norlenex|f|3-05]")]
        [InlineData("a[/norlenex|f|Nothing-05][/norlenex|f|3-05]")]
        [InlineData("a[/norlenex|f|3][/norlenex|f|3-05]")]
        [InlineData("a[/norlenex|f|3-05")]
        [InlineData("a[/norlenex|f|Emoji-05][/norlenex|f|3-05]")]
        public void TheFirstBadTagEndsTagParsing(string text)
        {
            // Each case puts a tag the parser rejects ahead of a good one, or leaves a tag
            // unclosed, and the whole string must come back as plain text that joins to the input.
            List<Symbol> symbols = SymbolsManager.GetSymbols(text);

            Assert.All(symbols, s => Assert.Equal(SymbolType.Text, s.SymbolType));
            Assert.Equal(text, string.Concat(symbols.Select(s => s.Data)));
        }

        [Fact]
        public void OnlyTheFirstValidSerialNumberIsTaken()
        {
            string text = "N[/norlenex|s|a=Z]x[/norlenex|s|1=20=000-999]-[/norlenex|f|3-05][/norlenex|s|1=5]";

            // Only the first serial tag whose data parses is kept: a=Z is rejected and stays as
            // text, 1=20=000-999 is taken, and the later 1=5 stays as text.
            List<Symbol> symbols = SymbolsManager.GetSymbolsWithSerialNumber(text);

            Assert.Equal("N[/norlenex|s|a=Z]x", string.Concat(symbols.TakeWhile(s => s.SymbolType == SymbolType.Text).Select(s => s.Data)));
            // Text is split into one symbol per character, so N, the rejected tag and x fill the
            // first 19 symbols and the serial number is at index 19.
            Assert.Equal("SerialNumber:1=20=000-999 Text:- Units:05", Describe(symbols.Skip(19).Take(3)));
            Assert.Equal("[/norlenex|s|1=5]", string.Concat(symbols.Skip(22).Select(s => s.Data)));
            Assert.Equal("SerialNumber:A=Z", Describe(SymbolsManager.GetSymbolsWithSerialNumber("[/norlenex|s|A=Z]")));
        }

        [Fact]
        public void DisplaySymbolsShowTheSerialNumberOfThePage()
        {
            List<Symbol> symbols = SymbolsManager.GetDisplaySymbols("No[/norlenex|s|7=99=000-999][/norlenex|f|3-05]", 5);

            // For display the serial number becomes its page-5 value, 012, as one Text symbol,
            // while the units tag stays a symbol.
            Assert.Equal("Text:N Text:o Text:012 Units:05", Describe(symbols));
        }

        [Fact]
        public void TextSymbolsAreTextElements()
        {
            // Text is split by text element, so a surrogate pair and a letter with a combining
            // accent each stay one symbol.
            List<Symbol> symbols = SymbolsManager.GetSymbols("a\U0001F600e\u0301");

            Assert.Equal(new[] { "a", "\U0001F600", "e\u0301" }, symbols.Select(s => s.Data));
            Assert.All(symbols, s => Assert.Equal(SymbolType.Text, s.SymbolType));
        }

        [Fact]
        public void PickerListsANumberedSetAndTheEmbeddedEmoji()
        {
            List<Symbol> digital = SymbolsManager.GetSymbols(SymbolType.Digital).ToList();
            List<Symbol> emojis = SymbolsManager.GetSymbols(SymbolType.Emoji).ToList();

            Assert.Equal(103, digital.Count);
            // The digital set is numbered 01 to 103 in list order, padded to two digits below 100.
            Assert.Equal(new[] { "01", "09", "99", "100", "103" }, new[] { 0, 8, 98, 99, 102 }.Select(i => digital[i].Data));
            Assert.All(digital, s => Assert.Equal(SymbolType.Digital, s.SymbolType));
            Assert.Empty(SymbolsManager.GetSymbols(SymbolType.Image));
            Assert.Equal("\U0001F600", emojis[0].Data);
            Assert.True(emojis.Count > 50);
            Assert.All(emojis, s => Assert.Equal(SymbolType.Emoji, s.SymbolType));
        }

        [Fact]
        public void PickerListsTheSavedCommonSymbols()
        {
            // GetSymbols(Common) reads this per-user file in the personal folder, under the
            // running process's name, so the test writes its own list and puts back any earlier
            // file afterwards.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Norlenex", Process.GetCurrentProcess().ProcessName, "Data", "CommonSymbols.json");
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            List<Symbol> common = new List<Symbol>
            {
                new Symbol { SymbolType = SymbolType.Arrows, Data = "07" },
                new Symbol { SymbolType = SymbolType.Text, Data = "\U0001F600" }
            };
            File.WriteAllText(path, JsonUtil.ToJsonString(common));
            try
            {
                Assert.Equal("Arrows:07 Text:\U0001F600", Describe(SymbolsManager.GetSymbols(SymbolType.Common)));
            }
            finally
            {
                if (saved == null)
                {
                    File.Delete(path);
                }
                else
                {
                    File.WriteAllText(path, saved);
                }
            }
        }

        [Fact]
        public void SerialNumberFormatChangeClearsTheRange()
        {
            SerialNumberViewModel viewModel = new SerialNumberViewModel(new Symbol { SymbolType = SymbolType.SerialNumber, Data = "7=20=000-999" });
            List<string> changed = new List<string>();
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            Assert.Equal("007", viewModel.DisplayStart);
            Assert.Equal("020", viewModel.DisplayEnd);
            viewModel.Format = "0-999";

            // Setting Format raises Format, then Start and End, and empties both; a start entered
            // afterwards is shown in the new format, so 007 shows as 7.
            Assert.Equal(new[] { "Format", "Start", "End" }, changed);
            Assert.Equal("", viewModel.Start);
            Assert.Equal("", viewModel.End);
            viewModel.Start = "007";
            Assert.Equal("7", viewModel.DisplayStart);

            // A serial number of two parts keeps the default range, as Symbol does.
            SerialNumberViewModel twoParts = new SerialNumberViewModel(new Symbol { SymbolType = SymbolType.SerialNumber, Data = "1=20" });
            Assert.Equal("0-999", twoParts.Format);
            Assert.Equal("20", twoParts.DisplayEnd);
        }
    }
}
