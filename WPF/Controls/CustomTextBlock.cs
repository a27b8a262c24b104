/*
 * Control that lays out and draws its own text instead of using a TextBlock. MeasureOverride and
 * GetAutoHeight ask TextUtil.GetRows to wrap Text into rows of FormattedText segments, then size
 * the control from the row heights, LineSpacing and Padding. OnRender paints the Background, then
 * either spreads the segments of a single justified line across the padded width or hands off to
 * Render. Render repeats the row wrapping at the actual width and places segments by alignment,
 * with underline and strikethrough drawn as separate lines. Property callbacks invalidate measure
 * and/or visual, and IsPrintView switches both text rendering mode and the FormattedText used for
 * drawing.
 */
namespace WPF.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Utils;

    public class CustomTextBlock : Control
    {
        /// <summary>
        /// Floor for the auto height computed by MeasureOverride and GetAutoHeight; e.g. if no rows
        /// survive, with LineSpacing 0 and no padding the sum is 0 and is raised to 1.
        /// </summary>
        const double MinAutoHeight = 1;

        /// <summary>
        /// A change runs OnTextChanged, which invalidates measure as well as visual because the
        /// wrapped rows depend on the text.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(CustomTextBlock),
            new PropertyMetadata(
                null,
                new PropertyChangedCallback(OnTextChanged)));

        /// <summary>
        /// Alignment only affects where segments are drawn, so its callback only invalidates the
        /// visual.
        /// </summary>
        public static DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment",
            typeof(TextAlignment),
            typeof(CustomTextBlock),
            new PropertyMetadata(
                TextAlignment.Left,
                new PropertyChangedCallback(OnTextAlignmentChanged)));

        public static DependencyProperty TextDecorationsProperty = DependencyProperty.Register(
            "TextDecorations",
            typeof(TextDecorationCollection),
            typeof(CustomTextBlock),
            new PropertyMetadata(
                null,
                new PropertyChangedCallback(OnTextDecorationsChanged)));

        /// <summary>
        /// Shares the text callback so a change re-measures; the value is added between rows only,
        /// never after the last row.
        /// </summary>
        public static DependencyProperty LineSpacingProperty = DependencyProperty.Register(
          "LineSpacing",
          typeof(double),
          typeof(CustomTextBlock),
          new PropertyMetadata(
              (double)0,
              new PropertyChangedCallback(OnTextChanged)));

        /// <summary>
        /// When true, text is drawn aliased and re-formatted through GetRenderFormattedText in
        /// DrawText.
        /// </summary>
        public static DependencyProperty IsPrintViewProperty = DependencyProperty.Register(
            "IsPrintView",
            typeof(bool),
            typeof(CustomTextBlock),
            new PropertyMetadata(
                false,
                OnIsPrintViewChanged));

        /// <summary>
        /// Gap added between adjacent segments of a row; read through ActualCharacterSpacing, which
        /// drops it for Justify.
        /// </summary>
        public static DependencyProperty CharacterSpacingProperty = DependencyProperty.Register(
         "CharacterSpacing",
         typeof(double),
         typeof(CustomTextBlock),
         new PropertyMetadata(
             (double)0,
             new PropertyChangedCallback(OnTextChanged)));

        static CustomTextBlock()
        {
            // Lets a theme style keyed on this type supply the template.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CustomTextBlock),
                new FrameworkPropertyMetadata(typeof(CustomTextBlock)));
        }
        public CustomTextBlock()
        {
            // Starts with an empty decoration collection; the render paths still check for null in
            // case it is later set to null.
            this.TextDecorations = new TextDecorationCollection();
            // Together with GetLayoutClip returning null, this keeps glyphs and decoration lines
            // that fall outside the layout slot visible.
            this.ClipToBounds = false;

        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // OnRender paints Background itself, so a background change needs a redraw even though
            // layout is unchanged.
            if (e.Property == Control.BackgroundProperty)
            {
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Returning null removes the layout clip entirely.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }

        private static void OnIsPrintViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as CustomTextBlock;

            // Both branches redraw, because DrawText also reads IsPrintView to choose which
            // FormattedText to draw.
            if (textBlock.IsPrintView)
            {

                TextOptions.SetTextRenderingMode(textBlock, TextRenderingMode.Aliased);
                textBlock.InvalidateVisual();
            }
            else
            {

                TextOptions.SetTextRenderingMode(textBlock, TextRenderingMode.Auto);
                textBlock.InvalidateVisual();
            }
        }

        public bool IsPrintView
        {
            // SetCurrentValue changes the value without replacing its value source, so an existing
            // binding or style setter is left in place.
            set { SetCurrentValue(IsPrintViewProperty, value); }
            get { return (bool)GetValue(IsPrintViewProperty); }
        }

        public double LineSpacing
        {
            set { SetCurrentValue(LineSpacingProperty, value); }
            get { return (double)GetValue(LineSpacingProperty); }
        }

        public double CharacterSpacing
        {
            set { SetCurrentValue(CharacterSpacingProperty, value); }
            get { return (double)GetValue(CharacterSpacingProperty); }
        }

        public TextDecorationCollection TextDecorations
        {
            set { SetCurrentValue(TextDecorationsProperty, value); }
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
        }

        public TextAlignment TextAlignment
        {
            set { SetCurrentValue(TextAlignmentProperty, value); }
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
        }

        public string Text
        {
            set { SetCurrentValue(TextProperty, value); }
            get { return (string)GetValue(TextProperty); }
        }

        /// <summary>
        /// The static callbacks forward to instance methods; the protected virtual ones let
        /// subclasses react to alignment and text changes.
        /// </summary>
        static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as CustomTextBlock;
            textBlock.OnTextChanged();
        }

        static void OnTextAlignmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as CustomTextBlock;
            textBlock.OnTextAlignmentChanged(args);
        }

        static void OnTextDecorationsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as CustomTextBlock;
            textBlock.OnTextDecorationsChanged(args);
        }

        void OnTextDecorationsChanged(DependencyPropertyChangedEventArgs args)
        {
            InvalidateVisual();
        }

        protected virtual void OnTextAlignmentChanged(DependencyPropertyChangedEventArgs args)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Measure is invalidated because height and width come from the wrapped rows, which depend
        /// on text, line spacing and character spacing.
        /// </summary>
        protected virtual void OnTextChanged()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Justify spacing is handled by the justified drawing path, so the extra gap is dropped:
        /// CharacterSpacing 2 gives 2 for Left but 0 for Justify; measuring, GetWidth and Render
        /// all use this value so they agree.
        /// </summary>
        public double ActualCharacterSpacing => this.TextAlignment == TextAlignment.Justify ? 0 : this.CharacterSpacing;

        /// <summary>
        /// Always formats in Display mode with the current culture and left-to-right flow; DrawText
        /// uses it only in print view.
        /// </summary>
        protected FormattedText GetRenderFormattedText(string text, Typeface typeface)
        {
            return new FormattedText(
              text,
              System.Globalization.CultureInfo.CurrentCulture,
              FlowDirection.LeftToRight,
              typeface,
              FontSize,
              Foreground,
              null,
              TextFormattingMode.Display);
        }

        protected FormattedText GetFormattedText(string text, Typeface typeface, TextFormattingMode textFormattingMode)
        {
            // The requested mode is replaced by Ideal only when the first character's code is
            // below 256; e.g. text starting with "A" gets Ideal, text starting with a CJK
            // character keeps the attached TextFormattingMode.
            if (text != null && text.Length > 0 && text[0] < 256) //如果第一个字符是英文则呈像不模糊
                textFormattingMode = TextFormattingMode.Ideal;

            return new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                FontSize,
                Foreground,
                null,
                textFormattingMode);
        }

        /// <summary>
        /// Draws the background over the full actual size before anything else, so it shows even if
        /// text drawing returns early or throws; exceptions are logged and swallowed.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
                // Only used for the NaN check below; text is sized by FontSize, not by this value.
                double emSize = this.ActualHeight;
                TextFormattingMode formattingMode = TextOptions.GetTextFormattingMode(this);
                drawingContext.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));

                if (double.IsNaN(emSize))
                {
                    return;
                }
                if (double.IsNaN(this.ActualWidth))
                {
                    return;
                }

                // The justified path is taken only for text longer than one character whose
                // segments together are narrower than the padded width; every other case falls
                // through to Render, which places Justify rows like Left.
                if (this.TextAlignment == TextAlignment.Justify)
                {
                    //仅支持待分行的等分
                    var text = this.Text;
                    if (text != null)
                    {
                        // Available width inside horizontal padding.
                        var lineWidth = ActualWidth - this.Padding.Left - this.Padding.Right;
                        double startY = 0;
                        startY += Padding.Top;
                        List<string> rows;
                        List<FormattedText> texts;

                        if (text.Length > 1)
                        {
                            // These segments are all drawn on one line at the same startY; no
                            // wrapping happens on this path.
                            rows = Utils.StringUtil.SplitToStringList(text);
                            texts = new List<FormattedText>();
                            double maxHeight = 0;
                            foreach (var r in rows)
                            {
                                var f = this.GetFormattedText(r, typeface, formattingMode);
                                texts.Add(f);
                                if (f.Height > maxHeight)
                                {
                                    maxHeight = f.Height;
                                }
                            }

                            var textWidth = texts.Sum(f => f.GetActualWidth());

                            if (textWidth < lineWidth) //如果总宽度小于线的宽度
                            {
                                // Free space is shared equally between gaps: width 100 with three
                                // segments totalling 70 gives (100 − 70) / 2 = 15 between each
                                // pair. With one segment the gap is infinite but unused, since the
                                // loop below does not run.
                                var margin = (lineWidth - textWidth) / (rows.Count - 1);
                                var first = texts[0];
                                // With a zero actual height, RenderSize is set to one line of the
                                // first segment plus vertical padding.
                                if (this.ActualHeight == 0)
                                {
                                    var height = this.Padding.Top + this.Padding.Bottom + first.Height;
                                    this.RenderSize = new Size(this.ActualWidth, height);
                                }
                                double left = Padding.Left;
                                this.DrawText(drawingContext, typeface, first, new Point(left, startY));
                                left += first.GetActualWidth();
                                for (int i = 1; i < texts.Count; i++)
                                {
                                    var v = texts[i];
                                    left += margin;
                                    this.DrawText(drawingContext, typeface, v, new Point(left, startY));
                                    left += v.GetActualWidth();
                                }

                                // Vertical offset of the underline within the line, from the first
                                // segment's baseline and the typeface's underline position scaled
                                // by FontSize.
                                var lineY = first.Baseline - typeface.UnderlinePosition * this.FontSize;

                                // On this path decoration lines span the whole padded width, not
                                // just the drawn glyphs as in Render.
                                if (this.TextDecorations != null) //先处理下划线的数据
                                {
                                    var startX = Padding.Left;
                                    var endX = this.ActualWidth - Padding.Right;
                                    bool containsUnderline = false;
                                    bool containsLine = false;
                                    if (this.TextDecorations != null)
                                    {
                                        foreach (TextDecoration decoration in this.TextDecorations)
                                        {
                                            if (decoration.Location == TextDecorationLocation.Strikethrough)
                                            {
                                                containsLine = true;
                                            }
                                            else if (decoration.Location == TextDecorationLocation.Underline)
                                            {
                                                containsUnderline = true;
                                            }
                                        }
                                    }
                                    if (containsLine)
                                    {
                                        // Strikethrough sits at half the tallest segment's height,
                                        // measured from the top padding.
                                        var middleY = startY + maxHeight / 2;
                                        var pen = new Pen(this.Foreground, this.GetPenThickness(typeface.StrikethroughThickness * this.FontSize));
                                        drawingContext.DrawLine(pen, new Point(startX, middleY), new Point(endX, middleY));
                                    }
                                    if (containsUnderline)
                                    {
                                        var underlineThickness = this.GetPenThickness(typeface.UnderlineThickness * this.FontSize);
                                        // The underline is pushed down by its own thickness below
                                        // the computed offset.
                                        var underlineY = startY + lineY + underlineThickness;
                                        var pen = new Pen(this.Foreground, underlineThickness);
                                        drawingContext.DrawLine(pen, new Point(startX, underlineY), new Point(endX, underlineY));
                                    }
                                }
                                // Returning here keeps Render from drawing the same text a second
                                // time.
                                return;
                            }
                        }
                    }
                }

                // Reached for every non-justified alignment and for justified text that does not
                // fit or is one character long.
                Render(drawingContext, typeface, formattingMode);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex);
            }
        }

        /// <summary>
        /// Returns the thickness unchanged; every decoration pen passes through it.
        /// </summary>
        private double GetPenThickness(double value)
        {
            return value;
        }

        /// <summary>
        /// A size is computed only when Height is unset (NaN); an explicit Height, or a caught
        /// exception, falls through to the base measure.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            try
            {
                if (double.IsNaN(Height))
                {
                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        // Wrap width comes from Width, then MaxWidth, then the layout constraint
                        // when the value is still NaN or infinite.
                        var width = this.Width;
                        if (double.IsNaN(width))
                        {
                            width = this.MaxWidth;
                        }
                        if (double.IsNaN(width) || double.IsInfinity(width))
                        {
                            width = constraint.Width;
                        }

                        var mode = TextOptions.GetTextFormattingMode(this);
                        var text = this.Text;
                        // The wrap width here includes padding, whereas Render wraps at the width
                        // inside padding.
                        var rows = TextUtil.GetRows(width, text, FontFamily, FontSize, ActualCharacterSpacing, Foreground, FontStyle, FontWeight, FontStretch, mode);
                        rows = rows.Where(t => t.Count > 0).ToList();
                        // Example: two rows of height 16, LineSpacing 4 and padding 2 top and 2
                        // bottom give 16 + 16 + 4 + 4 = 40.
                        double height = rows.Sum(r => r.First().Height) + (rows.Count - 1) * this.LineSpacing + Padding.Top + Padding.Bottom;
                        if (height < MinAutoHeight)
                        {
                            height = MinAutoHeight;
                        }

                        // Widest row plus horizontal padding, capped at the constraint so the
                        // control never asks for more width than offered.
                        double textWidth = GetWidth(rows) + this.Padding.Left + this.Padding.Right;
                        if (textWidth > constraint.Width)
                        {
                            textWidth = constraint.Width;
                        }

                        // Layout cannot take infinite, NaN or negative sizes, so such values
                        // become 0.
                        if (double.IsInfinity(textWidth) || double.IsNaN(textWidth) || textWidth < 0)
                        {
                            textWidth = 0;
                        }
                        if (double.IsInfinity(height) || double.IsNaN(height) || height < 0)
                        {
                            height = 0;
                        }
                        return new Size(textWidth, height);
                    }
                    else
                    {

                        // Empty text takes the whole offered width, sanitized to 0 if unusable,
                        // and no height.
                        var maxWidth = constraint.Width;
                        if (double.IsInfinity(maxWidth) || double.IsNaN(maxWidth) || maxWidth < 0)
                        {
                            maxWidth = 0;
                        }
                        return new Size(maxWidth, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex);
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// 获取控件自动高度
        /// </summary>
        /// <returns></returns>
        public double GetAutoHeight()
        {
            try
            {
                if (double.IsNaN(Height))
                {
                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        var width = this.Width;
                        if (double.IsNaN(width))
                        {
                            width = this.MaxWidth;
                        }
                        if (double.IsNaN(width))
                        {
                            width = double.MaxValue;
                        }

                        var mode = TextOptions.GetTextFormattingMode(this);
                        var text = this.Text;
                        var rows = TextUtil.GetRows(width, text, FontFamily, FontSize, ActualCharacterSpacing, Foreground, FontStyle, FontWeight, FontStretch, mode);
                        // Empty rows are dropped before the sums, as in MeasureOverride.
                        rows = rows.Where(t => t.Count > 0).ToList();
                        double height = rows.Sum(r => r.First().Height) + (rows.Count - 1) * this.LineSpacing + Padding.Top + Padding.Bottom;
                        if (height < MinAutoHeight)
                        {
                            height = MinAutoHeight;
                        }
                        return height;
                    }
                    return 0;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex);
            }
            return 0;
        }

        /// <summary>
        /// Width of the widest row including inter-segment spacing, rounded up; e.g. segments 10.2
        /// and 20.3 with spacing 2 give 32.5, returned as 33.
        /// </summary>
        private double GetWidth(List<List<FormattedText>> texts)
        {
            double max = 0;
            foreach (var row in texts)
            {
                var rowWidth = row.Sum(t => t.GetActualWidth()) + (row.Count - 1) * this.ActualCharacterSpacing;
                if (rowWidth > max)
                {
                    max = rowWidth;
                }
            }
            return Math.Ceiling(max);
        }

        /// <summary>
        /// Draws wrapped rows from the top padding down, positioning each row by TextAlignment and
        /// adding its decorations.
        /// </summary>
        private void Render(DrawingContext drawingContext, Typeface typeface, TextFormattingMode textFormattingMode)
        {
            var text = Text;
            if (text == null)
            {
                return;
            }
            var texts = Utils.StringUtil.SplitToStringList(text);
            var containsUnderline = false;
            var containsLine = false;

            // Decoration kinds are collected once; only Strikethrough and Underline locations are
            // acted on, others are ignored.
            if (this.TextDecorations != null) //先处理下划线的数据
            {
                foreach (TextDecoration decoration in this.TextDecorations)
                {
                    if (decoration.Location == TextDecorationLocation.Strikethrough)
                    {
                        containsLine = true;
                    }
                    else if (decoration.Location == TextDecorationLocation.Underline)
                    {
                        containsUnderline = true;
                    }
                }
            }

            var dict = new Dictionary<int, FormattedText>();
            for (int i = 0; i < texts.Count; i++)
            {
                var item = texts[i];
                var formattedText = GetFormattedText(item, typeface, textFormattingMode);
                dict[i] = formattedText;
            }

            // Rows are wrapped at the width inside padding, so the row count can differ from what
            // MeasureOverride computed at a wider width.
            var width = this.ActualWidth - Padding.Left - Padding.Right;
            var mode = TextOptions.GetTextFormattingMode(this);
            var rows = TextUtil.GetRows(width, text, FontFamily, FontSize, ActualCharacterSpacing, Foreground, FontStyle, FontWeight, FontStretch, mode);

            var startY = Padding.Top;
            foreach (var row in rows)
            {
                // startX and endX track the drawn extent of the row so decoration lines cover only
                // the glyphs.
                double startX = 0;
                double endX = 0;
                double left = startX;
                // A row with no segments is skipped and takes no height, as in MeasureOverride.
                if (row.FirstOrDefault() == null)
                {
                    continue;
                }

                // The first segment's baseline and height are used for the whole row.
                var lineY = row.First().Baseline - typeface.UnderlinePosition * FontSize;
                var textHeight = row.First().Height;

                // Left and Justify both flow rightward from the left padding; endX is taken before
                // the trailing gap so lines stop at the last glyph.
                if (this.TextAlignment == TextAlignment.Left || this.TextAlignment == TextAlignment.Justify)
                {
                    left = this.Padding.Left;
                    startX = left;
                    foreach (var v in row)
                    {
                        this.DrawText(drawingContext, typeface, v, new Point(left, startY));
                        left += v.GetActualWidth();
                        endX = left;
                        left += this.ActualCharacterSpacing;
                    }
                }
                else if (this.TextAlignment == TextAlignment.Right)
                {
                    // Right alignment walks the segments backwards from the right padding edge, so
                    // startX ends at the leftmost segment.
                    endX = this.ActualWidth - Padding.Right;
                    left = endX;
                    for (var i = row.Count - 1; i >= 0; i--)
                    {
                        var v = row[i];
                        left -= v.GetActualWidth();
                        startX = left;
                        this.DrawText(drawingContext, typeface, v, new Point(left, startY));
                        left -= this.ActualCharacterSpacing;
                    }
                }
                else
                {
                    // Centred rows include inter-segment spacing in their width; e.g. padded width
                    // 100 and row width 60 put startX at Padding.Left + 20.
                    var rowWidth = row.Sum(i => i.GetActualWidth()) + (row.Count - 1) * this.ActualCharacterSpacing;
                    startX = Padding.Left + (width - rowWidth) / 2;
                    left = startX;
                    foreach (var v in row)
                    {
                        this.DrawText(drawingContext, typeface, v, new Point(left, startY));
                        left += v.GetActualWidth();
                        endX = left;
                        left += this.ActualCharacterSpacing;
                    }
                }

                if (containsLine)
                {
                    // Strikethrough at half the row height, measured from the row's top.
                    var middleY = startY + textHeight / 2;
                    var pen = new Pen(this.Foreground, this.GetPenThickness(typeface.StrikethroughThickness * this.FontSize));
                    drawingContext.DrawLine(pen, new Point(startX, middleY), new Point(endX, middleY));
                }

                if (containsUnderline)
                {
                    var underlineThickness = this.GetPenThickness(typeface.UnderlineThickness * this.FontSize);
                    // As in the justified path, the underline is lowered by its own thickness.
                    var underlineY = startY + lineY + underlineThickness;
                    var pen = new Pen(this.Foreground, underlineThickness);
                    drawingContext.DrawLine(pen, new Point(startX, underlineY), new Point(endX, underlineY));
                }

                // Each row advances by its first segment's height plus LineSpacing, matching the
                // height sum in MeasureOverride.
                startY += textHeight;
                startY += this.LineSpacing;
            }
        }

        void DrawText(DrawingContext context, Typeface typeface, FormattedText item, Point point)
        {
            // In print view the segment is re-formatted from its text in Display mode, so the font
            // and brush at draw time are used instead of those it was built with.
            if (this.IsPrintView)
            {
                FormattedText printTxt = GetRenderFormattedText(item.Text, typeface);
                context.DrawText(printTxt, new Point(LayoutRound(point.X), point.Y));
                return;
            }
            context.DrawText(item, new Point(LayoutRound(point.X),point.Y));
        }

        /// <summary>
        /// Returns its input unchanged, so X positions are not rounded.
        /// </summary>
        double LayoutRound(double value) => value;
    }
}
