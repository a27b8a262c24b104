/*
 * Holds the start, end and format of a serial-number symbol for editing, with a fixed list of
 * format choices. Changing Format clears Start and End, and DisplayStart and DisplayEnd render the
 * two values according to the chosen format.
 */
using System;
using System.Collections.Generic;

namespace Norlenex.Symbols.ViewModels
{
    public class SerialNumberViewModel : Utils.MVVM.ObservableObject
    {
        /// <summary>
        /// Data is split as start=end=format. For example, "1=20=000-999" gives Format 000-999,
        /// Start 1 and End 20; without the format part, as in "1=20", Format stays 0-999. Format is
        /// assigned first because its setter clears Start and End.
        /// </summary>
        public SerialNumberViewModel(Symbol serialNumber)
        {
            // Data must contain at least one '='; with none, parts has a single element and
            // reading parts[1] throws IndexOutOfRangeException.
            var parts = serialNumber.Data.Split('=');
            Format = parts.Length >= 3 ? parts[2] : "0-999";
            Start = parts[0];
            End = parts[1];
        }


        /// <summary>
        /// The choices offered through Formats; Format itself accepts any string, such as a third
        /// part of Data that is not listed here.
        /// </summary>
        private List<string> _formats = new List<string>()
        {
            "0-999" ,
            "000-999" ,
            "a-z" ,
            "A-Z" ,
            "0.0-99.0" ,
            "0.00-99.00",
        };

        private string _format = "0-999";

        /// <summary>
        /// Leaves Format at 0-999 and Start and End empty.
        /// </summary>
        public SerialNumberViewModel()
        {

        }

        public List<string> Formats => _formats;

        public string Format
        {
            get => _format;
            set
            {
                // Only a real change clears Start and End; assigning the current format keeps
                // them.
                if (_format != value)
                {
                    _format = value;
                    OnPropertyChanged(() => Format);
                    _start = "";
                    _end = "";
                    OnPropertyChanged(() => Start);
                    OnPropertyChanged(() => End);
                }
            }
        }

        private string _start = "";

        public string Start
        {
            get => _start;
            set
            {
                if (_start != value)
                {
                    _start = value;
                    OnPropertyChanged(() => Start);
                }
            }
        }

        /// <summary>
        /// With 000-999 the value is left-padded with zeros to three characters, "7" becoming "007"
        /// while "1234" stays as is; with 0-999 a value that parses as an integer loses its leading
        /// zeros, "007" becoming "7", and anything else is returned unchanged, as are values under
        /// the other formats.
        /// </summary>
        public string DisplayStart
        {
            get
            {
                if (_start == null)
                {
                    return "";
                }

                if (_format == "000-999")
                {
                    if (_start.Length < 3)
                    {
                        var initialLength = _start.Length;
                        for (int i = initialLength; i < 3; i++)
                        {
                            _start = "0" + _start;
                        }
                    }
                }
                else if (_format == "0-999")
                {
                    int number = 0;
                    if (int.TryParse(_start, out number))
                    {
                        return number.ToString();
                    }
                }
                return _start;
            }
        }

        /// <summary>
        /// Formats End the same way DisplayStart formats Start.
        /// </summary>
        public string DisplayEnd
        {
            get
            {
                if (_end == null)
                {
                    return "";
                }

                if (_format == "000-999")
                {
                    if (_end.Length < 3)
                    {
                        var initialLength = _end.Length;
                        for (int i = initialLength; i < 3; i++)
                        {
                            _end = "0" + _end;
                        }
                    }
                }
                else if (_format == "0-999")
                {
                    int number = 0;
                    if (int.TryParse(_end, out number))
                    {
                        return number.ToString();
                    }
                }
                return _end;
            }
        }

        private string _end = "";

        public string End
        {
            get => _end;
            set
            {
                if (_end != value)
                {
                    _end = value;
                    OnPropertyChanged(() => End);
                }
            }
        }
    }
}
