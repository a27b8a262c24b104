/*
 * Keeps a single shared list of at most 30 recently used symbols, newest first, and mirrors it to
 * a JSON file. The static constructor sets the file name and then creates Instance. That
 * instance's constructor loads the file and only afterwards subscribes to CollectionChanged, so
 * loading does not write the file back. From then on, every change to Symbols rewrites the whole
 * file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Utils;
using Utils.MVVM;

namespace Norlenex.Symbols.ViewModels
{
    public class CommonSymbolListViewModel : ObservableObject
    {
        public const int MaxSymbolsCount = 30;
        static readonly string SymbolsFileName;

        static CommonSymbolListViewModel()
        {
            // Must be set before Instance is created, because the private constructor reads it
            // through GetSymbolsFilePath.
            SymbolsFileName = "CommonSymbols.json";
            Instance = new CommonSymbolListViewModel();
        }

        private CommonSymbolListViewModel()
        {
            Symbols = new ObservableCollection<Symbol>();
            LoadSymbols();

            Symbols.CollectionChanged += LatestSymbols_CollectionChanged;
        }

        private void LatestSymbols_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SaveLatestSymbols();
        }

        public static CommonSymbolListViewModel Instance {get; private set;}

        public ObservableCollection<Symbol> Symbols { get; private set; }

        private void LoadSymbols()
        {
            string filePath = GetSymbolsFilePath();
            Symbols.Clear();
            if(File.Exists(filePath))
            {
                string jsonStr = File.ReadAllText(filePath, Encoding.UTF8);
                var initialSymbols = JsonUtil.Deserialize<List<Symbol>>(jsonStr);
                // JSON that deserializes to null leaves the list empty.
                if (initialSymbols == null)
                    return;
                foreach(var s in initialSymbols)
                {
                    Symbols.Add(s);
                }
            }
        }

        private void SaveLatestSymbols()
        {
            string path = GetSymbolsFilePath();
            string jsonStr = JsonUtil.ToJsonString(Symbols);
            string folderPath = System.IO.Path.GetDirectoryName(path);
            if(!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            File.WriteAllText(path, jsonStr, Encoding.UTF8);
        }

        public void AddLatestSymbol(Symbol symbol)
        {
            UIAction.Run(() =>
            {
                // A symbol with the same SymbolType and Data is removed first, so adding it again
                // moves it to the front without a duplicate. Remove, Insert and RemoveAt each
                // raise CollectionChanged, so one call can save the file up to three times. With
                // 30 entries and a new symbol, the insert makes 31 and the last one is dropped.
                var old = Symbols.FirstOrDefault(s => s.SymbolType == symbol.SymbolType && s.Data == symbol.Data);
                if(old != null)
                {
                    Symbols.Remove(old);
                }
                Symbols.Insert(0, symbol);
                if(Symbols.Count > MaxSymbolsCount)
                {
                    Symbols.RemoveAt(Symbols.Count - 1);
                }
            });
        }

        private string GetSymbolsFilePath()
        {
            // Builds the user's Personal folder, then Norlenex, then the process name, then Data,
            // then the file name, so each executable keeps its own list.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Norlenex", Process.GetCurrentProcess().ProcessName, "Data", SymbolsFileName);
        }
    }
}
