/*
 * Loads the emoji symbols from the embedded resource Norlenex.Symbols.Emojis.txt on the first read
 * of Emojis, then returns that same cached list on every later read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Norlenex.Symbols.ViewModels
{
    public class EmojisViewModel
    {
        static List<Symbol> _emojis;
        public static List<Symbol> Emojis
        {
            get
            {
                if (_emojis == null)
                {
                    _emojis = GetEmojisFromResourceFile();
                }
                return _emojis;
            }
        }

        /// <summary>
        /// Each line is trimmed, has its spaces removed and is split with StringUtil.Split. Blank
        /// or single-character pieces are skipped, and the rest become Emoji symbols in file order.
        /// </summary>
        private static List<Symbol> GetEmojisFromResourceFile()
        {
            Assembly asm = typeof(EmojisViewModel).Assembly;
            Stream fs = asm.GetManifestResourceStream("Norlenex.Symbols.Emojis.txt");
            StreamReader sr = new StreamReader(fs);
            List<Symbol> emojis = new List<Symbol>();
            string line = sr.ReadLine();
            while (line != null)
            {
                line = line.Trim();
                line = line.Replace(" ", "");
                var strList = Utils.StringUtil.Split(line);
                foreach (var s in strList)
                {
                    if (!string.IsNullOrWhiteSpace(s) && s.Length > 1)
                    {
                        emojis.Add(new Symbol { SymbolType = SymbolType.Emoji, Data = s });
                    }
                }
                line = sr.ReadLine();
            }
            // Closing the reader also closes the resource stream.
            sr.Dispose();
            return emojis;
        }
    }
}
