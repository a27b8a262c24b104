  /*
   * Wraps an image symbol, loading its bitmap from SymbolsManager at a fixed 24-pixel size on
   * construction and raising ImageSource change notification only when a different image is
   * assigned.
   */
  using System.Windows.Media.Imaging;

  namespace Norlenex.Symbols.ViewModels
  {
    public class ImageSymbolViewModel : SymbolViewModel
    {
      private BitmapImage _imageSource;

      public ImageSymbolViewModel(Symbol symbol)
        : base(symbol)
      {
        ImageSource = SymbolsManager.GetImageSource(symbol, 24);
      }

      public BitmapImage ImageSource
      {
        get { return _imageSource; }
        set
        {
          if (_imageSource != value)
          {
            _imageSource = value;
            OnPropertyChanged(() => ImageSource);
          }
        }
      }
    }
  }
