/*
 * Edits a string as a row of Symbol objects inside a RichTextBox. A Text change runs Render, which
 * parses the string through SymbolsManager and rebuilds one Paragraph of Runs and
 * InlineUIContainers tagged with their Symbol. Typing, pasting and deleting edit the document
 * instead, and OnUpdateText reads it back with GetActualText and writes Text while _isUpdating
 * makes Render skip the rebuild. With MaxContentLength set, widths come from an off-screen
 * SymbolsViewer using the Virtual* settings, and over-long insertions are refused. A static editor
 * list, read through HasSerialNumber, decides whether this editor parses serial-number syntax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.Threading;
using Norlenex.BarCodes;
using System.Windows.Data;
using Utils;
using Utils.MVVM;

namespace Norlenex.Symbols
{
    public class SymbolsEditor : RichTextBox
    {
        /// <summary>
        /// Every editor is listed here from its creation and while it is loaded; unloading removes
        /// it. SerialNumberExistedInOtherRow scans this list so that only one row across all
        /// editors holds the serial number.
        /// </summary>
        private static List<SymbolsEditor> _editors = new List<SymbolsEditor>();
        public static readonly DependencyProperty IsSelectedProperty =
  DependencyProperty.Register("IsSelected", typeof(bool), typeof(SymbolsEditor),
  new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Text binds two-way by default and pushes to its source on every change, so each
        /// assignment made by OnUpdateText or the KeyUp handler reaches the bound model at once;
        /// every change also runs OnTextChanged, which calls Render.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
     DependencyProperty.Register("Text", typeof(string), typeof(SymbolsEditor),
     new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnTextChanged, null, true, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Null means no width limit. A change to this or to any of the layout settings below calls
        /// OnMaxContentLengthChanged, which starts the length-check worker rather than
        /// re-rendering.
        /// </summary>
        public static readonly DependencyProperty MaxContentLengthProperty =
DependencyProperty.Register("MaxContentLength", typeof(double?), typeof(SymbolsEditor),
new PropertyMetadata(null, OnMaxContentLengthChanged));

        /// <summary>
        /// Uses OnTextChanged as its callback, so toggling it re-renders and the digits 6, 9 and 0
        /// switch between underlined boxes and plain runs.
        /// </summary>
        public static readonly DependencyProperty Show690LineProperty =
DependencyProperty.Register("Show690Line", typeof(bool), typeof(SymbolsEditor),
new PropertyMetadata(false, OnTextChanged));

        /// <summary>
        /// Default true; the constructor binds it one-way, so its value normally comes from the
        /// data context.
        /// </summary>
        public static readonly DependencyProperty UseSmallFontSizeProperty =
DependencyProperty.Register("UseSmallFontSize", typeof(bool), typeof(SymbolsEditor),
new PropertyMetadata(true, OnMaxContentLengthChanged));

        /// <summary>
        /// The Virtual* properties (size, scale, spacing, direction) describe the layout used for
        /// measurement in GetTextPixLength, not the editor's own font.
        /// </summary>
        public static readonly DependencyProperty VirtualFontSizeProperty =
DependencyProperty.Register("VirtualFontSize", typeof(double), typeof(SymbolsEditor),
new PropertyMetadata(12d, OnMaxContentLengthChanged));

        /// <summary>
        /// These wrappers call SetCurrentValue instead of SetValue, so assigning from code changes
        /// the value without removing a binding set on the property.
        /// </summary>
        public double VirtualCharspacing
        {
            get { return (double)GetValue(VirtualCharspacingProperty); }
            set { this.SetCurrentValue(VirtualCharspacingProperty, value); }
        }

        public TubeMarking.Models.TextDirection VirtualTextDirection
        {
            get { return (TubeMarking.Models.TextDirection)GetValue(VirtualTextDirectionProperty); }
            set { this.SetCurrentValue(VirtualTextDirectionProperty, value); }
        }

        public double VirtualFontScale
        {
            get { return (double)GetValue(VirtualFontScaleProperty); }
            set { this.SetCurrentValue(VirtualFontScaleProperty, value); }
        }

        public double VirtualFontSize
        {
            get { return (double)GetValue(VirtualFontSizeProperty); }
            set { this.SetCurrentValue(VirtualFontSizeProperty, value); }
        }

        public static readonly DependencyProperty VirtualFontScaleProperty =
DependencyProperty.Register("VirtualFontScale", typeof(double), typeof(SymbolsEditor),
new PropertyMetadata(1d, OnMaxContentLengthChanged));

        public static readonly DependencyProperty VirtualTextDirectionProperty =
DependencyProperty.Register("VirtualTextDirection", typeof(TubeMarking.Models.TextDirection),
typeof(SymbolsEditor), new PropertyMetadata(TubeMarking.Models.TextDirection.TopToBottom, OnMaxContentLengthChanged));


        public static readonly DependencyProperty VirtualCharspacingProperty =
DependencyProperty.Register("VirtualCharspacing", typeof(double),
  typeof(SymbolsEditor), new PropertyMetadata(1d, OnMaxContentLengthChanged));

        public double? MaxContentLength
        {
            get { return (double?)GetValue(MaxContentLengthProperty); }
            set { this.SetCurrentValue(MaxContentLengthProperty, value); }
        }

        public bool Show690Line
        {
            get { return (bool)GetValue(Show690LineProperty); }
            set { this.SetCurrentValue(Show690LineProperty, value); }
        }

        public bool UseSmallFontSize
        {
            get { return (bool)GetValue(UseSmallFontSizeProperty); }
            set { this.SetCurrentValue(UseSmallFontSizeProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { this.SetCurrentValue(IsSelectedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { this.SetCurrentValue(TextProperty, value); }
        }

        /// <summary>
        /// Wraps the parameterless CheckTextLength; OnMaxContentLengthChanged calls its Run each
        /// time a layout setting changes.
        /// </summary>
        private LazyBackgroundWorker _checkTextLengthWorker;

        public SymbolsEditor()
        {
            // A binding with no Source resolves its path against the DataContext, so this reads
            // UseSmallFontSize two Parent steps up from the view model; if the path does not
            // resolve, the default of true stays.
            this.SetBinding(UseSmallFontSizeProperty, new Binding("Parent.Parent.UseSmallFontSize") { Mode = BindingMode.OneWay });
            _checkTextLengthWorker = new LazyBackgroundWorker(CheckTextLength);
            IsTabStop = true;
            AcceptsReturn = false;
            AutoWordSelection = false;
            // A page this wide keeps the single paragraph on one line instead of wrapping at the
            // control's width.
            Document.PageWidth = 10240;
            // Without this, embedded UI elements such as the symbol images and the "SN" block are
            // shown disabled and get no mouse input, which the serial-number tooltip needs.
            IsDocumentEnabled = true;
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

            // Both handlers mark their event handled, replacing the default clipboard behaviour
            // with the symbol-aware versions below.
            DataObject.AddPastingHandler(this, OnPasting);
            DataObject.AddCopyingHandler(this, OnCopying);

            // This hooks up our text conversion handlers and keyboard handler.
            PreviewTextInput += SymbolsEditor_PreviewTextInput;
            PreviewKeyDown += SymbolsEditor_PreviewKeyDown;
            DataContextChanged += SymbolsEditor_DataContextChanged;
            KeyUp += SymbolsEditor_KeyUp;
            PreviewMouseUp += SymbolsEditor_PreviewMouseUp;
            // The list is static, so an editor created but never loaded is still counted by
            // SerialNumberExistedInOtherRow.
            _editors.Add(this);
            GotFocus += SymbolsEditor_GotFocus;
            Loaded += SymbolsEditor_Loaded;
            Unloaded += SymbolsEditor_Unloaded;
        }

        void SymbolsEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // The constructor has already added the editor; this re-adds it only after an Unloaded
            // removed it, and the check keeps the list free of duplicates.
            if (!_editors.Contains(this))
            {
                _editors.Add(this);
            }
        }

        /// <summary>
        /// A closed row or window leaves the list, so it can be collected and its serial number
        /// no longer blocks the other rows.
        /// </summary>
        void SymbolsEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            _editors.Remove(this);
        }

        void SymbolsEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Puts the caret at the end of the content on focus; any exception from the
                // selection change is ignored.
                Selection.Select(Document.ContentEnd, Document.ContentEnd);
            }
            catch (Exception)
            {

            }
        }

        void SymbolsEditor_KeyUp(object sender, KeyEventArgs e)
        {
            // At KeyUp the RichTextBox has already removed the content, so the document is read
            // straight back into Text. Setting _isUpdating first makes the Render triggered by the
            // Text change return at once, keeping the edited document and caret.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                _isUpdating = true;
                Text = GetActualText();
                // GetSymbols() re-parses the document text, so the flag turns false once the last
                // serial-number inline is deleted.
                HasSerialNumber = GetSymbols().Exists(s => s.SymbolType == SymbolType.SerialNumber);
                _isUpdating = false;
            }
            else if (e.Key == Key.Z || e.Key == Key.Y || e.Key == Key.V || e.Key == Key.X)
            {
                // Modifiers are not checked, so releasing any of these keys, with or without Ctrl,
                // schedules OnUpdateText with the current Text; it writes only if the document
                // text differs, so a plain letter key costs only a comparison.
                OnUpdateText(Text);
            }
        }

        void SymbolsEditor_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private static void OnMaxContentLengthChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            SymbolsEditor editor = sender as SymbolsEditor;
            editor._checkTextLengthWorker.Run();
        }

        /// <summary>
        /// Waits 100 ms, then queues the check on the editor's dispatcher, because
        /// CheckTextLength(string) reads dependency properties and builds a SymbolsViewer, which
        /// WPF allows only on the owning thread.
        /// </summary>
        private void CheckTextLength()
        {
            Thread.Sleep(100);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!CheckTextLength(Text))
                {
                    WPF.Windows.CustomMessageBox.ShowSingleMessageBox("Paragraph.Length", ResourceUtil.GetString("Paragraph.Tip.LengthOutOfLimit"));
                }
            }));
        }

        /// <summary>
        /// Returns true (fits) when there is no DataContext, no limit or no text; otherwise it
        /// compares the measured width with MaxContentLength inclusively, so a width equal to the
        /// limit passes.
        /// </summary>
        private bool CheckTextLength(string text)
        {
            if (DataContext == null)
            {
                return true;
            }
            if (MaxContentLength == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            // Serial-number syntax is parsed as such only if no other editor holds one, matching
            // how GetSymbols(string) splits the same text.
            var length = GetTextPixLength(text, !SerialNumberExistedInOtherRow());
            return length <= MaxContentLength.Value;
        }

        /// <summary>
        /// Joins every symbol's GetMaxLengthText and measures the whole string at once by laying
        /// out a SymbolsViewer with the Virtual* settings and the editor's FontFamily; the result
        /// is its desired width. A null or empty list gives 0 without creating a viewer.
        /// </summary>
        private double GetTextPixLength(List<Symbol> symbols)
        {

            if (symbols == null || symbols.Count <= 0)
            {
                return 0;
            }
            string text = "";
            foreach (var symbol in symbols)
            {
                text += symbol.GetMaxLengthText();
            }
            SymbolsViewer viewer = new SymbolsViewer()
            {
                Text = text,
                CharacterSpacing = VirtualCharspacing,
                FontScale = VirtualFontScale,
                FontSize = VirtualFontSize,
                FontFamily = FontFamily,
                TextDirection = VirtualTextDirection,
                UseSmallFontSize = UseSmallFontSize
            };
            viewer.RefreshLayout();
            return viewer.GetDesireSize().Width;

        }

        /// <summary>
        /// Chooses between the two SymbolsManager parsers from isSerialNumberEnabled, then measures
        /// the resulting list.
        /// </summary>
        private double GetTextPixLength(string text, bool isSerialNumberEnabled)
        {
            List<Symbol> symbols = null;
            if (isSerialNumberEnabled)
            {
                symbols = SymbolsManager.GetSymbolsWithSerialNumber(text);
            }
            else
            {
                symbols = SymbolsManager.GetSymbols(text);
            }
            return GetTextPixLength(symbols);
        }

        /// <summary>
        /// Measures one symbol alone with the same viewer settings; InsertSymbol adds this to the
        /// width of the existing symbols.
        /// </summary>
        private double GetTextPixLength(Symbol symbol)
        {

            string text = symbol.GetMaxLengthText();
            SymbolsViewer viewer = new SymbolsViewer()
            {
                Text = text,
                CharacterSpacing = VirtualCharspacing,
                FontScale = VirtualFontScale,
                FontSize = VirtualFontSize,
                FontFamily = FontFamily,
                TextDirection = VirtualTextDirection,
                UseSmallFontSize = UseSmallFontSize
            };
            viewer.RefreshLayout();
            return viewer.GetDesireSize().Width;
        }

        private static void OnIsSelectedChanged(object sender, DependencyPropertyChangedEventArgs args)
        {

        }

        protected bool HasSerialNumber { get; set; }

        /// <summary>
        /// Also the change callback of Show690Line; both simply rebuild the document.
        /// </summary>
        private static void OnTextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            SymbolsEditor editor = sender as SymbolsEditor;
            editor.Render();
        }

        /// <summary>
        /// Moves the OnInsertSymbol subscription from the old view model to the new one; removing
        /// before adding leaves a single subscription even when the same view model is assigned
        /// again.
        /// </summary>
        private void SymbolsEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldSymbolVM = e.OldValue as ISymbolEditorVM;
            if (oldSymbolVM != null)
            {
                oldSymbolVM.OnInsertSymbol -= OnInsertSymbol;
            }
            var symbolVM = e.NewValue as ISymbolEditorVM;

            if (symbolVM == null )
            {
                return;
            }
            // 防止重复点击
            symbolVM.OnInsertSymbol -= OnInsertSymbol;
            symbolVM.OnInsertSymbol += OnInsertSymbol;
            // The length check is deferred through UIAction.DelayRun, and when it runs it checks
            // again that a DataContext and some text are present before measuring.
            Utils.UIAction.DelayRun(() =>
            {
                if (DataContext != null && !string.IsNullOrEmpty(Text) )
                {
                    if (!CheckTextLength(Text))
                    {
                        WPF.Windows.CustomMessageBox.ShowSingleMessageBox("Paragraph.Length", ResourceUtil.GetString("Paragraph.Tip.LengthOutOfLimit"));
                    }
                }
            }, 10);
        }

        /// <summary>
        /// Handles a symbol pushed by the view model: it is inserted at the end of the selection
        /// with the width check. A null pointer means the limit refused it and nothing else
        /// changes; on success the caret follows the new symbol and Text is synced.
        /// </summary>
        private void OnInsertSymbol(object sender, Symbol symbol)
        {
            var oldText = Text;
            var newCaretPoint = InsertSymbol(GetSymbols(), symbol, Selection.End, true);
            if (newCaretPoint == null)
            {
                return;
            }
            CaretPosition = newCaretPoint;
            OnUpdateText(oldText);

        }

        /// <summary>
        /// 插入符号，返回新光标位置
        /// </summary>
        protected virtual TextPointer InsertSymbol(List<Symbol> currentSymbols, Symbol symbol, TextPointer textPointer, bool CheckLength = false)
        {
            if (CheckLength)
            {
                if (MaxContentLength != null)
                {
                    // Measures the current symbols and the new one separately and adds one
                    // VirtualCharspacing for the gap between them. Example: current width 180, new
                    // symbol 12 and spacing 1 give 193, which is refused when MaxContentLength is
                    // 190 and accepted when it is 193 or more.
                    double length = GetTextPixLength(currentSymbols) + GetTextPixLength(symbol) + VirtualCharspacing;
                    if (length > MaxContentLength.Value)
                    {
                        // The message is deferred through UIAction.DelayRun, and null tells
                        // callers to stop inserting; the document is left unchanged.
                        UIAction.DelayRun(() =>
                        {
                            WPF.Windows.CustomMessageBox.ShowSingleMessageBox("Paragraph.Length", ResourceUtil.GetString("Paragraph.Tip.LengthOutOfLimit"));
                        }, 10);
                        return null;
                    }
                }
            }

            var imageSize = GetImageSize();

            if (symbol.SymbolType == SymbolType.Text)
            {
                // With Show690Line on, the digits 6, 9 and 0 go into an underlined TextBlock with
                // 2-pixel side margins; because it sits in an InlineUIContainer, GetActualText
                // reads it back through the tagged Symbol's GetText rather than as run text.
                if (Show690Line)
                {
                    if (symbol.Data == "6" || symbol.Data == "9" || symbol.Data == "0")
                    {
                        var textBlock = new TextBlock()
                        {
                            Text = symbol.Data,
                            Margin = new Thickness(2, 0, 2, 0)

                        };
                        textBlock.FontSize = FontSize;
                        textBlock.FontFamily = FontFamily;
                        textBlock.TextDecorations.Add(TextDecorations.Underline);
                        textPointer = new InlineUIContainer(textBlock, textPointer) { Tag = symbol }.ContentEnd;
                        return textPointer;
                    }
                    else
                    {
                        // Other characters become a Run tagged with the symbol; GetActualText
                        // reads a Run by its Text, so the tag does not affect the round trip.
                        textPointer = new Run(symbol.Data, textPointer) { Tag = symbol }.ContentEnd;
                    }
                }
                else
                {
                    textPointer = new Run(symbol.Data, textPointer) { Tag = symbol }.ContentEnd;
                }

            }
            else if (symbol.SymbolType == SymbolType.SerialNumber)
            {
                // Rendered as an underlined "SN" placeholder; the flag set here is what other
                // editors see through SerialNumberExistedInOtherRow.
                HasSerialNumber = true;
                var textBlock = new TextBlock()
                {
                    Text = "SN",
                };
                textBlock.TextDecorations.Add(TextDecorations.Underline);
                var inline = new InlineUIContainer(textBlock, textPointer);
                // Data splits into start=end or start=end=format. The tooltip shows the parts it
                // holds as start|end|format.
                var numbers = symbol.Data.Split('=');
                inline.ToolTip = string.Join("|", numbers, 0, Math.Min(numbers.Length, 3));
                inline.Tag = symbol;
                textPointer = inline.ContentEnd;
            }
            else if (symbol.SymbolType == SymbolType.Subscript || symbol.SymbolType == SymbolType.Superscript)
            {
                // Sub- and superscripts are drawn at size 24 but placed in a border only 20 high
                // and 2 pixels wider than the bitmap; with Stretch.None the image keeps its
                // natural size and is aligned to the bottom for a subscript, or to the top 2
                // pixels down for a superscript.
                var size = 24;
                var source = SymbolsManager.GetImageSource(symbol, size);
                Image image = new Image()
                {
                    Source = source,
                    Stretch = Stretch.None
                };
                Border border = new Border()
                {
                    Width = source.PixelWidth + 2,
                    Height = 20,

                };

                border.Child = image;
                // 上下标特殊处理，设置偏移
                if (symbol.SymbolType == SymbolType.Subscript)
                {
                    image.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else
                {
                    image.Margin = new Thickness(0, 2, 0, 0);
                    image.VerticalAlignment = VerticalAlignment.Top;
                }
                textPointer = new InlineUIContainer(border, textPointer) { Tag = symbol }.ContentEnd;
            }
            else
            {
                // Other symbols become an image 24 high whose width comes from its source; the -4
                // bottom margin lets it sit 4 pixels lower in the line.
                Image image = new Image()
                {
                    Source = SymbolsManager.GetImageSource(symbol, imageSize),
                    Height = imageSize,
                };
                image.Width = image.Source.Width;
                var inline = new InlineUIContainer(image, textPointer);
                inline.Tag = symbol;
                image.Margin = new System.Windows.Thickness(0, 0, 0, -4);
                textPointer = inline.ContentEnd;
            }
            return textPointer;
        }

        private void SymbolsEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is swallowed, so the content stays a single line.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }

            // Space is checked as Text plus a trailing space, whatever the caret position; when
            // that would exceed the limit the key is consumed and no space is typed.
            if (e.Key == Key.Space)
            {
                var text = Text + " ";
                if (!CheckTextLength(text))
                {
               
                    e.Handled = true;      
                }
            }
        }

        /// <summary>
        /// All typed text is turned into symbols by InputText and the event is then marked handled,
        /// so the RichTextBox never inserts raw characters itself; input already handled elsewhere
        /// is left alone.
        /// </summary>
        private void SymbolsEditor_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            var oldText = Text;
            // For a rich composition, as used by input methods, the characters the box already
            // inserted are deleted first and the result is re-inserted as symbols at the same
            // start.
            if (e.TextComposition is FrameworkRichTextComposition)
            {
                var textComposition = e.TextComposition as FrameworkRichTextComposition;
                textComposition.ResultStart.DeleteTextInRun(textComposition.ResultLength);
                InputText(e.Text, textComposition.ResultStart);
            }
            else if (Selection != null)
            {
                // Typing over a selection replaces it: the selected content is cleared and
                // insertion starts at its end.
                Selection.Text = string.Empty;
                InputText(e.Text, Selection.End);
            }
            else
            {
                InputText(e.Text, Document.ContentEnd);
            }
            OnUpdateText(oldText);
            e.Handled = true;
        }

        /// <summary>
        /// Syncs Text from the document after the edit has settled. If the document text equals
        /// oldText nothing is written; otherwise Text is set with _isUpdating on, so Render skips
        /// the rebuild, and HasSerialNumber is recomputed from the new text.
        /// </summary>
        private void OnUpdateText(string oldText)
        {
            Utils.UIAction.DelayRun(() =>
            {
                var actualText = GetActualText();
                if (actualText == oldText)
                {
                    return;
                }
                _isUpdating = true;
                Text = actualText;
                HasSerialNumber = GetSymbols(Text).Exists(s => s.SymbolType == SymbolType.SerialNumber);
                _isUpdating = false;
            }, 1);
        }

        /// <summary>
        /// Rebuilds the stored string from the document: each InlineUIContainer contributes its
        /// tagged Symbol's GetText, each Run its Text. Containers without a Symbol tag, other
        /// inline kinds such as Spans, and blocks that are not Paragraphs add nothing.
        /// </summary>
        protected string GetActualText()
        {
            var sb = new StringBuilder();

            var blocks = Document.Blocks.ToList();
            foreach (var block in blocks)
            {
                if (block is Paragraph)
                {
                    var paragraph = block as Paragraph;
                    var inlines = paragraph.Inlines.ToList();
                    foreach (var inline in inlines)
                    {
                        if (inline is InlineUIContainer)
                        {
                            var container = inline as InlineUIContainer;
                            var symbol = container.Tag as Symbol;
                            if (symbol != null)
                            {
                                sb.Append(symbol.GetText());
                            }
                        }
                        else if (inline is Run)
                        {
                            var run = inline as Run;
                            sb.Append(run.Text);
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Private clipboard format carrying the full symbol text, so symbols survive copy and
        /// paste between editors.
        /// </summary>
        private static readonly string NorlenexTubeTextFormat = "NorlenexTubeText";

        /// <summary>
        /// Copies the selected inlines of the first paragraph in two formats. The walk starts at
        /// the first inline whose start is inside the selection, keeps each following inline whose
        /// end is inside it, and stops at the first that is not. Example: a Run "A", a boxed digit
        /// 6 and an image symbol, all selected, give the private format "A" plus both symbols'
        /// GetText, and Unicode text "A6", since image symbols have no plain form.
        /// </summary>
        protected virtual void OnCopying(object sender, DataObjectCopyingEventArgs args)
        {
            StringBuilder sbData = new StringBuilder();
            StringBuilder sbFormat = new StringBuilder();

            // Returning here leaves the event unhandled, so the default copy runs.
            if (!(Document.Blocks.FirstBlock is Paragraph))
            {
                return;
            }

            Paragraph paragraph = Document.Blocks.FirstBlock as Paragraph;

            List<Inline> inlines = paragraph.Inlines.ToList();
            bool foundStart = false;

            for (int i = 0; i < inlines.Count; i++)
            {
                Inline inline = inlines[i];

                if (!foundStart ? Selection.Contains(inline.ContentStart) : Selection.Contains(inline.ContentEnd))
                {
                    foundStart = true;

                    if (inline is InlineUIContainer)
                    {
                        var container = inline as InlineUIContainer;
                        var symbol = container.Tag as Symbol;
                        sbData.Append(symbol.GetText());
                        if (symbol.SymbolType == SymbolType.Text)
                        {
                            sbFormat.Append(symbol.Data);
                        }
                    }
                    else if (inline is Run)
                    {
                        var run = inline as Run;
                        sbData.Append(run.Text);
                        sbFormat.Append(run.Text);
                    }
                }
                else if (foundStart)
                {
                    break;
                }
            }
            args.DataObject.SetData(NorlenexTubeTextFormat, sbData.ToString());
            args.DataObject.SetData(DataFormats.UnicodeText, sbFormat.ToString());
            args.Handled = true;
        }

        /// <summary>
        /// Takes the private format first, then Unicode text, then ANSI text, and inserts it as
        /// symbols through InputText, which applies the width limit and the serial-number rule. The
        /// default paste is always cancelled, so whitespace-only data, or a clipboard without these
        /// formats, pastes nothing.
        /// </summary>
        protected virtual void OnPasting(object sender, DataObjectPastingEventArgs args)
        {
            var oldText = Text;
            string[] dataFormats = args.DataObject.GetFormats();
            string str = "";
            if (dataFormats.Contains(NorlenexTubeTextFormat))
            {
                str = args.DataObject.GetData(NorlenexTubeTextFormat) as string;
            }
            else if (dataFormats.Contains(DataFormats.UnicodeText))
            {
                str = args.DataObject.GetData(DataFormats.UnicodeText) as string;
            }
            else if (dataFormats.Contains(DataFormats.Text))
            {
                str = args.DataObject.GetData(DataFormats.Text) as string;
            }
            if (!string.IsNullOrWhiteSpace(str))
            {
                if (Selection != null)
                {
                    Selection.Text = "";
                }
                InputText(str, Selection.End);
            }
            args.Handled = true;
            args.CancelCommand();
            OnUpdateText(oldText);
        }

        protected static void OnVisualChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            SymbolsEditor editor = sender as SymbolsEditor;
            editor.Render();
        }

        /// <summary>
        /// Fixed height in pixels for image symbols.
        /// </summary>
        public int GetImageSize()
        {
            return 24;
        }

        /// <summary>
        /// True when any other registered editor has HasSerialNumber set; this editor's own flag is
        /// ignored.
        /// </summary>
        private bool SerialNumberExistedInOtherRow()
        {
            foreach (var editor in _editors)
            {
                if (editor != this && editor.HasSerialNumber)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when this editor or any other one holds a serial number.
        /// </summary>
        private bool IsSerialNumberExisted()
        {
            if (SerialNumberExistedInOtherRow())
            {
                return true;
            }
            else return HasSerialNumber;
        }

        /// <summary>
        /// Text is parsed with SymbolsManager.GetSymbolsWithSerialNumber only while no other editor
        /// holds a serial number, otherwise with SymbolsManager.GetSymbols, so this editor's own
        /// serial number does not stop it from parsing its own.
        /// </summary>
        public List<Symbol> GetSymbols(string text)
        {
            var serialNumberExisted = SerialNumberExistedInOtherRow();
            List<Symbol> symbols = null;
            if (!serialNumberExisted)
            {
                symbols = SymbolsManager.GetSymbolsWithSerialNumber(text);
            }
            else
            {
                symbols = SymbolsManager.GetSymbols(text);
            }
            return symbols;
        }

        public List<Symbol> GetSymbols()
        {
            return GetSymbols(GetActualText());
        }

        /// <summary>
        /// Parses the input with serial-number syntax, then drops the first serial-number symbol
        /// when one already exists here or in another editor. The rest are inserted one by one at
        /// the moving pointer, each checked against the document plus the symbols placed before it;
        /// the first refusal stops the loop and keeps what was inserted. Example: pasting "ABC"
        /// with room for two characters inserts "A" and "B", shows the message for "C" and leaves
        /// the caret after "B".
        /// </summary>
        private void InputText(string text, TextPointer textPointer)
        {
            var symbols = SymbolsManager.GetSymbolsWithSerialNumber(text);
            if (IsSerialNumberExisted())
            {
                var serialNumber = symbols.FirstOrDefault(s => s.SymbolType == SymbolType.SerialNumber);
                if (serialNumber != null)
                {
                    symbols.Remove(serialNumber);
                }
            }
            var oldSymbols = GetSymbols();
            foreach (var symbol in symbols)
            {
                var newCaretPoint = InsertSymbol(oldSymbols, symbol, textPointer, true);
                oldSymbols.Add(symbol);
                if (newCaretPoint == null)
                {
                    break;
                }
                textPointer = newCaretPoint;
            }
            CaretPosition = textPointer;
        }

        /// <summary>
        /// Set while Render rebuilds and while the editor writes Text itself; Render returns at
        /// once when it is set, which stops re-entry and keeps a rebuild from following the
        /// editor's own writes.
        /// </summary>
        private bool _isUpdating = false;

        /// <summary>
        /// Rebuilds the document from Text: the old blocks are cleared, one new Paragraph is added,
        /// and each parsed symbol is inserted at the end. No width check is made here, so a stored
        /// Text longer than MaxContentLength is still shown in full; exceptions are logged and the
        /// flag is cleared in the finally block.
        /// </summary>
        private void Render()
        {
            if (_isUpdating)
                return;
            _isUpdating = true;
            try
            {
                var text = Text;
                var symbols = GetSymbols(text);
                Document.Blocks.Clear();
                Paragraph paragraph = new Paragraph();
                Document.Blocks.Add(paragraph);
                // Reset before the rebuild, null Text included. Inserting a serial-number symbol
                // sets the flag again.
                HasSerialNumber = false;
                if (text == null)
                {
                    return;
                }
                TextPointer textPointer = Document.ContentEnd;
                List<Symbol> symbolAdded = new List<Symbol>();
                foreach (var symbol in symbols)
                {
                    var newTextPointer = InsertSymbol(symbolAdded, symbol, textPointer);
                    symbolAdded.Add(symbol);
                    if (newTextPointer == null)
                    {
                        break;
                    }
                    textPointer = newTextPointer;

                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            finally
            {
                _isUpdating = false;
            }
        }
    }
}
