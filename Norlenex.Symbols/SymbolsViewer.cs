  /*
   * Parses Text into symbols, lays them out along one line and draws them, as formatted text for
   * text pieces and as bitmaps from SymbolsManager for the rest. GetSymbolPositions measures each
   * symbol and places it after the previous one; OnRender shifts the whole line for alignment and
   * padding, lines each symbol up against the tallest one and hands it to Render. A change to any
   * of the eight registered properties or to FontSize recomputes the height and redraws. In
   * vertical direction each symbol is rotated by 270 degrees, so measured width and height swap
   * while the line still advances along X.
   */
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using Norlenex.BarCodes;
  using Norlenex.Symbols.ViewModels;
  using TubeMarking.Models;
  using Utils;

  namespace Norlenex.Symbols
  {
    public class SymbolsViewer : Control
    {
      public static readonly DependencyProperty UseSmallFontSizeProperty = DependencyProperty.Register("UseSmallFontSize", typeof(bool), typeof(SymbolsViewer), new PropertyMetadata(true, OnVisualChanged));
      public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(SymbolsViewer), new PropertyMetadata(TextAlignment.Left, OnVisualChanged));
      public static readonly DependencyProperty CharacterSpacingProperty = DependencyProperty.Register("CharacterSpacing", typeof(double), typeof(SymbolsViewer), new PropertyMetadata(1.0, OnVisualChanged));
      public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SymbolsViewer), new PropertyMetadata(null, OnVisualChanged));

      public static readonly DependencyProperty FontScaleProperty = DependencyProperty.Register("FontScale", typeof(double), typeof(SymbolsViewer), new PropertyMetadata(1.0, OnVisualChanged));
      /// <summary>
      /// No default is given, so it starts at the enum's default value; GetDesireSize treats every
      /// value but Horizontal as vertical.
      /// </summary>
      public static readonly DependencyProperty TextDirectionProperty = DependencyProperty.Register("TextDirection", typeof(TextDirection), typeof(SymbolsViewer), new PropertyMetadata(OnVisualChanged));
      public static readonly DependencyProperty ShowSerialNumberProperty = DependencyProperty.Register("ShowSerialNumber", typeof(bool), typeof(SymbolsViewer), new PropertyMetadata(false, OnVisualChanged));
      public static readonly DependencyProperty Show690LineProperty = DependencyProperty.Register("Show690Line", typeof(bool), typeof(SymbolsViewer), new PropertyMetadata(false, OnVisualChanged));

      /// <summary>
      /// Candidate bitmap sizes in pixels, 16 to 112 in ascending order; GetImageSize takes the
      /// largest one that does not exceed the font size.
      /// </summary>
      protected List<int> _imageSize = new List<int>() { 2 * 8, 3 * 8, 4 * 8, 6 * 8, 8 * 8, 10 * 8, 12 * 8, 13 * 8, 14 * 8 };

      public SymbolsViewer()
      {
        // FontSize belongs to Control and has no callback here, so a descriptor watch makes font
        // changes trigger a relayout as well.
        DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(FontSizeProperty, typeof(Control));
        dpd.AddValueChanged(this, OnFontSizeChanged);
        Loaded += SymbolsViewer_Loaded;
        Unloaded += SymbolsViewer_Unloaded;
        ClipToBounds = true;

        // With no source given, the path is resolved against the DataContext; if it does not
        // resolve, the property keeps its default of true.
        Binding binding = new Binding("Parent.Parent.UseSmallFontSize");
        binding.Mode = BindingMode.OneWay;
        this.SetBinding(UseSmallFontSizeProperty, binding);
      }

      #region Properties

      /// <summary>
      /// The setters use SetCurrentValue, so assigning from code leaves any binding on the property
      /// in place.
      /// </summary>
      public bool Show690Line
      {
        get { return (bool)GetValue(Show690LineProperty); }
        set { SetCurrentValue(Show690LineProperty, value); }
      }

      public bool ShowSerialNumber
      {
        get { return (bool)GetValue(ShowSerialNumberProperty); }
        set { SetCurrentValue(ShowSerialNumberProperty, value); }
      }

      public double FontScale
      {
        get { return (double)GetValue(FontScaleProperty); }
        set { SetCurrentValue(FontScaleProperty, value); }
      }

      public TextDirection TextDirection
      {
        get { return (TextDirection)GetValue(TextDirectionProperty); }
        set { SetCurrentValue(TextDirectionProperty, value); }
      }

      public double CharacterSpacing
      {
        get { return (double)GetValue(CharacterSpacingProperty); }
        set { SetCurrentValue(CharacterSpacingProperty, value); }
      }

      public bool UseSmallFontSize
      {
        get { return (bool)GetValue(UseSmallFontSizeProperty); }
        set { SetCurrentValue(UseSmallFontSizeProperty, value); }
      }

      public string Text
      {
        get { return (string)GetValue(TextProperty); }
        set { SetCurrentValue(TextProperty, value); }
      }

      public TextAlignment TextAlignment
      {
        get { return (TextAlignment)GetValue(TextAlignmentProperty); }
        set { SetCurrentValue(TextAlignmentProperty, value); }
      }
      #endregion

      /// <summary>
      /// Raised through the FontSize descriptor watch added in the constructor and again on Loaded.
      /// </summary>
      private void OnFontSizeChanged(object sender, EventArgs args)
      {
        RefreshLayout();
      }

      /// <summary>
      /// The font-size handler is released while the viewer is out of the visual tree, so the
      /// shared descriptor does not keep it alive, and added again when it is shown, with a
      /// refresh for any font change made meanwhile.
      /// </summary>
      private void SymbolsViewer_Unloaded(object sender, RoutedEventArgs e)
      {
        DependencyPropertyDescriptor.FromProperty(FontSizeProperty, typeof(Control)).RemoveValueChanged(this, OnFontSizeChanged);
      }

      /// <summary>
      /// Loaded can be raised more than once and the constructor has already added the handler, so
      /// removing it first keeps a single registration.
      /// </summary>
      private void SymbolsViewer_Loaded(object sender, RoutedEventArgs e)
      {
        DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(FontSizeProperty, typeof(Control));
        dpd.RemoveValueChanged(this, OnFontSizeChanged);
        dpd.AddValueChanged(this, OnFontSizeChanged);
        RefreshLayout();
      }

      /// <summary>
      /// The height is measured again before the redraw, so rendering sees the size that matches
      /// the current text and settings.
      /// </summary>
      public void RefreshLayout()
      {
        UpdateHeight();
        InvalidateVisual();
      }

      private void UpdateHeight()
      {
        Size size = GetDesireSize();
        // Only the height is fixed here; the width keeps whatever was set, which GetDesireSize
        // also returns when it is explicit.
        this.Height = size.Height;
      }

      private static void OnVisualChanged(object sender, DependencyPropertyChangedEventArgs args)
      {
        SymbolsViewer view = sender as SymbolsViewer;
        view.RefreshLayout();
      }

      protected override void OnRender(DrawingContext drawingContext)
      {
        base.OnRender(drawingContext);

        Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

        List<SymbolPositionInfo> symbolPositions = null;
        // Justify spreads the symbols over an explicit Width; without one (NaN) the natural
        // positions with CharacterSpacing are used.
        if (TextAlignment == TextAlignment.Justify && !double.IsNaN(this.Width))
        {
          symbolPositions = GetSplitedSymbolPositions(typeface, this.Width);
        }
        else
        {
          symbolPositions = GetSymbolPositions(typeface);
        }

        if (symbolPositions.Count == 0)
        {
          return;
        }

        SymbolPositionInfo last = symbolPositions.Last();
        // The line's full length is the right edge of its last symbol, which GetSymbolPositions
        // places furthest along.
        double totalWidth = last.Position.X + last.Width;

        double maxHeight = symbolPositions.Max(s => s.Height);
        Thickness thick = Padding;

        Point relativePoint = new Point();
        double actualWidth = this.ActualWidth;
        double actualHeight = this.ActualHeight;
        // Example: ActualHeight 40, a tallest symbol of 24 and no padding give a top of 8.
        relativePoint.Y = (actualHeight - maxHeight - thick.Top - thick.Bottom) / 2;
        if (this.TextAlignment == TextAlignment.Center)
        {
          // Centre example: ActualWidth 200, a line of 120 and no padding give X 40; Right would
          // give 80.
          relativePoint.X = (actualWidth - totalWidth - thick.Left - thick.Right) / 2;
        }
        else if (TextAlignment == TextAlignment.Right)
        {
          relativePoint.X = actualWidth - totalWidth - thick.Right;
        }
        else
        {
          relativePoint.X = thick.Left;
        }
        // A line longer or taller than the control starts at the edge instead of at a negative
        // offset, and ClipToBounds cuts off the overflow.
        if (relativePoint.X < 0)
        {
          relativePoint.X = 0;
        }
        if (relativePoint.Y < 0)
        {
          relativePoint.Y = 0;
        }

        int imageSize = GetImageSize();

        bool isVertical = this.TextDirection == TextDirection.Vertical;
        double fontScale = FontScale;
        foreach (SymbolPositionInfo position in symbolPositions)
        {
          // Each symbol is centred against the tallest one, and scripts override that. Horizontal
          // example with a tallest of 24 and a script 16 high: superscript offset 4.8, subscript
          // 24 - 16 - 4.8 = 3.2.
          double offset = (maxHeight - position.Height) / 2;
          if (!isVertical)
          {
            if (position.Symbol.SymbolType == SymbolType.Superscript)
            {
              offset = position.Height * 0.3;
            }
            else if (position.Symbol.SymbolType == SymbolType.Subscript)
            {
              offset = maxHeight - position.Height - position.Height * 0.3;
            }
          }
          else
          {
            if (position.Symbol.SymbolType == SymbolType.Superscript)
            {
              offset = position.Height / 2;
            }
            else if (position.Symbol.SymbolType == SymbolType.Subscript)
            {
              offset = maxHeight - position.Width / 2;
            }
          }

          Point p = new Point(relativePoint.X, relativePoint.Y + offset);
          // Non-text symbols in vertical mode are moved left by half their width; Render then
          // rotates or shifts them from this point.
          if (isVertical && position.Symbol.SymbolType != SymbolType.Text)
          {
            p.X -= 0.5 * position.Width;
          }
          if (position.Symbol.SymbolType == SymbolType.BarCode)
          {
            // Bar codes sit a tenth of the font size lower, e.g. 2 px at FontSize 20.
            p.Y = p.Y + (this.FontSize / 10);
          }
          Render(drawingContext, position, imageSize, p, typeface, fontScale, isVertical);
        }
      }

      /// <summary>
      /// Text of more than one character is set at 80% of the actual font size, e.g. 20 becomes 16;
      /// layout and drawing both call this, so measured and drawn widths agree.
      /// </summary>
      private FormattedText GetFormattedText(string text, Typeface typeface)
      {
        TextFormattingMode textFormattingMode = TextOptions.GetTextFormattingMode(this);
        double fontSize = this.GetActualFontSize();
        if (text != null && text.Length > 1)
        {
          fontSize *= 0.8;
        }
        return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Foreground, null, textFormattingMode);
      }

      /// <summary>
      /// Draws one symbol at its layout position plus the line offset. Each pushed transform is
      /// counted and popped at the end, so no rotation or scale carries over to the next symbol.
      /// </summary>
      protected virtual void Render(DrawingContext drawingContext, SymbolPositionInfo symbolPosition, int imageSize, Point relativePoint, Typeface typeface, double fontScale, bool isVertical)
      {
        Point point = new Point(symbolPosition.Position.X + relativePoint.X, symbolPosition.Position.Y + relativePoint.Y);

        int count = 0;
        if (symbolPosition.Symbol.SymbolType == SymbolType.Text)
        {
          FormattedText formattedText = GetFormattedText(symbolPosition.Symbol.Data, typeface);
          if (isVertical)
          {
            // For vertical text the origin moves to the bottom of its slot and the text is rotated
            // 270 degrees about it, so it reads upwards.
            point.Y = point.Y + symbolPosition.Height;
            point.X = point.X - (formattedText.Height + formattedText.OverhangAfter - formattedText.Extent);
            drawingContext.PushTransform(new RotateTransform() { Angle = 270, CenterX = point.X, CenterY = point.Y });
            count++;
          }
          if (fontScale != 1)
          {
            // Stretches only horizontally about the draw origin, matching the fontScale factor
            // GetSymbolPositions applies to widths.
            drawingContext.PushTransform(new ScaleTransform() { CenterX = point.X, CenterY = point.Y, ScaleX = fontScale, ScaleY = 1 });
            count++;
          }
          drawingContext.DrawText(formattedText, point);

          string data = symbolPosition.Symbol.Data;
          // With Show690Line on, a lone 6, 9 or 0 gets a line inset 1 px at each end, placed from
          // the baseline by the typeface's underline position times the font size, and at least 1
          // px thick.
          if (Show690Line && Is690(data))
          {
            Point start = new Point(point.X + 1, point.Y + (formattedText.Baseline - (typeface.UnderlinePosition * GetActualFontSize())));
            Point end = new Point(point.X + formattedText.Width - 1, start.Y);
            double thickness = typeface.UnderlineThickness * this.GetActualFontSize();
            if (thickness < 1)
            {
              thickness = 1;
            }
            drawingContext.DrawLine(new Pen(Brushes.Black, thickness), start, end);
          }
        }
        else
        {
          // Vertical images and scripts are rotated 270 degrees about a point half their width to
          // the right; plain images first move down by half their height, while scripts keep their
          // point.
          if (isVertical && symbolPosition.Symbol.SymbolType != SymbolType.BarCode)
          {
            if (symbolPosition.Symbol.SymbolType == SymbolType.Superscript)
            {
              point.Y = point.Y;
            }
            else if (symbolPosition.Symbol.SymbolType == SymbolType.Subscript)
            {
              point.Y = point.Y;
            }
            else
            {
              point.Y = point.Y + symbolPosition.Height / 2;
            }
            count++;
            drawingContext.PushTransform(new RotateTransform() { Angle = 270, CenterX = point.X + symbolPosition.Width / 2, CenterY = point.Y });
          }
          // Bar codes are never scaled, and in vertical mode they are shifted right by half their
          // pixel width instead of being rotated.
          if (fontScale != 1 && symbolPosition.Symbol.SymbolType != SymbolType.BarCode)
          {
            drawingContext.PushTransform(new ScaleTransform() { CenterX = point.X, CenterY = point.Y, ScaleX = fontScale, ScaleY = 1 });
            count++;
          }

          var image = SymbolsManager.GetImageSource(symbolPosition.Symbol, imageSize);
          if (isVertical && symbolPosition.Symbol.SymbolType == SymbolType.BarCode)
          {
            point.X = point.X + image.PixelWidth / 2.0;
          }
          // The bitmap is drawn at its own pixel size; fontScale takes effect only through the
          // scale transform.
          drawingContext.DrawImage(image, new Rect(point.X, point.Y, image.PixelWidth, image.PixelHeight));
        }

        for (int i = 0; i < count; i++)
        {
          drawingContext.Pop();
        }
      }

      /// <summary>
      /// Font size used to measure and draw text; subclasses can override it, while the bitmap size
      /// still follows FontSize.
      /// </summary>
      public virtual double GetActualFontSize()
      {
        return this.FontSize;
      }

      /// <summary>
      /// Horizontal: the height is that of one "A" at the actual font size, and the width runs to
      /// the end of the last symbol. Vertical: the height is the tallest symbol's. Empty text
      /// measures 1 wide (and 1 high when vertical), and an explicit Width always replaces the
      /// measured width.
      /// </summary>
      public Size GetDesireSize()
      {
        if (TextDirection == TextDirection.Horizontal)
        {
          double width = this.Width;

          double height = this.Height;

          var emptyWidth = 1;

          var typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

          FormattedText formattedText = new FormattedText("A", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, GetActualFontSize(), this.Foreground);

          height = formattedText.Height;

          if (!string.IsNullOrWhiteSpace(Text))
          {
            var symbols = GetSymbolPositions(typeface);
            if (symbols.Count == 0)
            {
              width = emptyWidth;
            }
            else
            {
              SymbolPositionInfo last = symbols.Last();
              // When the line ends in a script, the width of an "A" stands in for the script's own
              // width.
              if (last.Symbol.SymbolType == SymbolType.Subscript || last.Symbol.SymbolType == SymbolType.Superscript)
              {
                width = last.Position.X + formattedText.Width;
              }
              else
              {
                width = last.Position.X + last.Width;
              }
            }
          }
          else
          {
            width = emptyWidth;
          }

          if (double.IsNaN(this.Width))
          {
            return new Size(width, height);
          }
          else
          {
            return new Size(this.Width, height);
          }
        }
        else
        {
          double width = this.Width;
          double height = this.Height;

          var emptyWidth = 1;
          var emptyHeight = 1;

          var typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

          if (!string.IsNullOrWhiteSpace(Text))
          {
            var symbols = GetSymbolPositions(typeface);
            if (symbols.Count == 0)
            {
              width = emptyWidth;
              height = emptyHeight;
            }
            else
            {
              SymbolPositionInfo last = symbols.Last();
              width = last.Position.X + last.Width;
              height = symbols.Max(s => s.Height);
            }
          }
          else
          {
            width = emptyWidth;
            height = emptyHeight;
          }

          if (double.IsNaN(this.Width))
          {
            return new Size(width, height);
          }
          else
          {
            return new Size(this.Width, height);
          }
        }
      }

      /// <summary>
      /// Clamps the measured size to the available space; if measuring throws, the error is logged
      /// and the base measure is returned.
      /// </summary>
      protected override Size MeasureOverride(Size constraint)
      {
        try
        {
          Size size = GetDesireSize();
          if (size.Width > constraint.Width)
          {
            size.Width = constraint.Width;
          }
          if (size.Height > constraint.Height)
          {
            size.Height = constraint.Height;
          }
          return size;
        }
        catch (Exception ex)
        {
          LogUtil.Log(ex);
        }
        return base.MeasureOverride(constraint);
      }

      /// <summary>
      /// Justify layout: a pass with zero spacing gives the natural length, and the leftover is
      /// shared between the count - 1 gaps, never below 1. Example: width 100, natural 70 and four
      /// symbols give a spacing of 10.
      /// </summary>
      public List<SymbolPositionInfo> GetSplitedSymbolPositions(Typeface typeface, double width)
      {
        List<SymbolPositionInfo> positions = GetSymbolPositions(typeface, 0);
        SymbolPositionInfo last = positions.LastOrDefault();
        if (last == null)
        {
          return new List<SymbolPositionInfo>();
        }
        double naturalWidth = last.Position.X + last.Width;

        int count = positions.Count;
        if (count <= 1)
        {
          // A single symbol is centred instead: width 100 and natural 40 start it at 30.
          double offset = (width - naturalWidth) / 2;
          return GetSymbolPositions(typeface, 0, offset);
        }
        double spacing = (width - naturalWidth) / (count - 1);
        if (spacing < 1)
        {
          spacing = 1;
        }

        return GetSymbolPositions(typeface, spacing);
      }

      /// <summary>
      /// Places each symbol at the running length, starting at offsetX or 0. The space defaults to
      /// CharacterSpacing and goes before every symbol except the first and except scripts.
      /// ShowSerialNumber switches to SymbolsManager's serial-number parse.
      /// </summary>
      public List<SymbolPositionInfo> GetSymbolPositions(Typeface typeface, double? space = null, double? offsetX = null)
      {
        if (space == null)
        {
          space = CharacterSpacing;
        }
        List<SymbolPositionInfo> positions = new List<SymbolPositionInfo>();
        if (string.IsNullOrEmpty(Text))
        {
          return positions;
        }
        var imageSize = GetImageSize();

        List<Symbol> symbols = null;
        if (ShowSerialNumber)
        {
          symbols = SymbolsManager.GetSymbolsWithSerialNumber(Text);
        }
        else
        {
          symbols = SymbolsManager.GetSymbols(Text);
        }

        bool isVertical = this.TextDirection == TextDirection.Vertical;
        double fontScale = FontScale;

        if (symbols != null)
        {

          double currentLength = 0;
          if (offsetX != null)
          {
            currentLength = offsetX.Value;
          }
          bool first = true;

          foreach (Symbol symbol in symbols)
          {
            SymbolPositionInfo position = new SymbolPositionInfo();
            position.Symbol = symbol;

            switch (symbol.SymbolType)
            {
              case SymbolType.Text:
                if (!first)
                {
                  currentLength += space.Value;
                }
                FormattedText formattedText = GetFormattedText(symbol.Data, typeface);

                // Vertical text is rotated when drawn, so its advance becomes the height and its
                // ink extent the width; for 6, 9 and 0 the width is adjusted by the underline
                // position, the amount Render uses to place the line.
                if (isVertical)
                {
                  position.Height = formattedText.WidthIncludingTrailingWhitespace * fontScale;
                  if (Is690(formattedText.Text))
                  {
                    position.Width = formattedText.Extent - (typeface.UnderlinePosition * GetActualFontSize());
                  }
                  else
                  {
                    position.Width = formattedText.Extent;
                  }
                }
                else
                {
                  position.Width = formattedText.WidthIncludingTrailingWhitespace * fontScale;
                  position.Height = formattedText.Height;
                }

                position.Position = new Point(currentLength, 0);
                currentLength += position.Width;
                break;
              case SymbolType.Superscript:
              case SymbolType.Subscript:
                var scriptImage = SymbolsManager.GetImageSource(symbol, imageSize);

                if (isVertical)
                {
                  position.Height = scriptImage.PixelWidth * fontScale;
                  position.Width = scriptImage.PixelHeight;
                }
                else
                {
                  position.Width = scriptImage.PixelWidth * fontScale;
                  position.Height = scriptImage.PixelHeight;
                }
                // Scripts take no spacing; they start 0.3 of their width after the previous
                // symbol, and in vertical mode they leave the same gap after. Example: width 20
                // starts 6 on and moves the length 26 on, or 32 when vertical.
                currentLength += position.Width * 0.3;
                position.Position = new Point(currentLength, 0);
                currentLength += position.Width;
                if (isVertical)
                {
                  currentLength += position.Width * 0.3;
                }
                break;
              case SymbolType.Image:
                BitmapImage image = SymbolsManager.GetImageSource(symbol, imageSize);
                if (!first)
                {
                  currentLength += space.Value;
                }

                if (isVertical)
                {
                  position.Height = image.PixelWidth * fontScale;
                  position.Width = image.PixelHeight;
                }
                else
                {
                  position.Width = image.PixelWidth * fontScale;
                  position.Height = image.PixelHeight;
                }
                position.Position = new Point(currentLength, 0);
                currentLength += position.Width;
                break;
              case SymbolType.BarCode:
                // A bar code's width comes from its view model at GetBarCodeFontSize, and its
                // height is the chosen image size.
                var viewModel = new BarCodeViewModel(symbol as BarCode);
                viewModel.FontSize = GetBarCodeFontSize();
                if (!first)
                {
                  currentLength += space.Value;
                }
                position.Width = viewModel.GetLength();
                position.Height = imageSize;
                position.Position = new Point(currentLength, 0);
                currentLength += position.Width;
                break;
              // Other symbols fill a square of the image size, widened by fontScale, e.g. 24 at
              // scale 1.5 is 36 wide.
              default:
                if (!first)
                {
                  currentLength += space.Value;
                }
                position.Width = imageSize * fontScale;
                position.Height = imageSize;
                position.Position = new Point(currentLength, 0);
                currentLength += position.Width;
                break;
            }
            first = false;
            positions.Add(position);
          }
        }

        return positions;
      }

      /// <summary>
      /// Matches only single-character text that is 6, 9 or 0.
      /// </summary>
      private bool Is690(string text)
      {
        return text == "6" || text == "9" || text == "0";
      }

      /// <summary>
      /// Base font size for bar code view models; subclasses may override it.
      /// </summary>
      protected virtual double GetBarCodeFontSize()
      {
        return 6;
      }

      /// <summary>
      /// Walks the ascending sizes and keeps the last one not above FontSize: 30 gives 24, anything
      /// under 16 gives 16, and anything from 112 up gives 112.
      /// </summary>
      protected virtual int GetImageSize()
      {
        double fontSize = this.FontSize;
        int result = _imageSize.First();
        foreach (var size in _imageSize)
        {
          if (size > fontSize)
          {
            break;
          }
          else
          {
            result = size;
          }
        }
        return result;
      }
    }
  }
