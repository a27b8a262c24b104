/*
 * A bindable view model over a BarCode model. Text, CodeSystem and TextPosition read and write the
 * model, while FontSize and TextAlignment exist only here. BarCodeEncoder creates an encoder for
 * the current code system on first use, and the CodeSystem setter replaces it. GetLength, IsValid
 * and Geometry each copy Text into that shared encoder before asking it for a length, a validity
 * check or the encoded bars. Geometry converts the encoded bool matrix into a geometry, and
 * GetImageSource renders a BarCodeView of this view model to a bitmap.
 */
using Norlenex.BarCodes;
using Norlenex.BarCodes.Encoders;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Utils.MVVM;

namespace Norlenex.Symbols.ViewModels
{
    public class BarCodeViewModel : ObservableObject
    {
        public BarCodeViewModel()
        {
            // A new barcode starts as Code128.
            Model = new BarCode() { CodeSystem = BarCodeSystem.Code128 };
        }

        /// <summary>
        /// The given model is used as is. Its CodeSystem decides which encoder BarCodeEncoder
        /// creates on first use.
        /// </summary>
        public BarCodeViewModel(BarCode barCode)
        {
            Model = barCode;
        }

        public BarCode Model { get; protected set; }

        public string Text
        {
            get
            {
                return Model.Data;
            }
            set
            {
                if (Model.Data != value)
                {
                    Model.Data = value;
                    // IsValid and Geometry depend on the text, so they are raised together with
                    // Text.
                    OnPropertyChanged(() => Text);
                    OnPropertyChanged(() => IsValid);
                    OnPropertyChanged(() => Geometry);
                }
            }
        }

        /// <summary>
        /// One list shared by all instances and returned by CodeSystems. Every entry has a case in
        /// GetEncoder.
        /// </summary>
        static List<BarCodeSystem> _codeSystems = new List<BarCodeSystem>
        {
            BarCodeSystem.Code128,
            BarCodeSystem.Code128A,
            BarCodeSystem.Code128B,
            BarCodeSystem.Code128C,
            BarCodeSystem.Code2of5,
            BarCodeSystem.Code39,
            BarCodeSystem.Code39Extended,
            BarCodeSystem.Auto,
            BarCodeSystem.Datamatrix,
            BarCodeSystem.PDF417,
            BarCodeSystem.EAN_8,
            BarCodeSystem.EAN_13,
            BarCodeSystem.QR,
            BarCodeSystem.UPCA,
            BarCodeSystem.UPCE,
            BarCodeSystem.RSS14
        };

        /// <summary>
        /// 支持的码制
        /// </summary>
        public List<BarCodeSystem> CodeSystems
        {
            get
            {
                return _codeSystems;
            }
        }

        public BarCodeSystem CodeSystem
        {
            get
            {
                return Model.CodeSystem;
            }
            set
            {
                if (Model.CodeSystem != value)
                {
                    Model.CodeSystem = value;
                    // The encoder is rebuilt before the notifications are raised, so bindings that
                    // re-read IsValid and Geometry use the new code system.
                    _encoder = GetEncoder(CodeSystem);
                    OnPropertyChanged(() => CodeSystem);
                    OnPropertyChanged(() => IsValid);
                    OnPropertyChanged(() => Geometry);
                }
            }
        }

        /// <summary>
        /// Created on first read of BarCodeEncoder and replaced by the CodeSystem setter. While
        /// GetEncoder returns null, every read tries again.
        /// </summary>
        private EncoderBase _encoder;
        public EncoderBase BarCodeEncoder
        {
            get
            {
                if (_encoder == null)
                {
                    _encoder = GetEncoder(CodeSystem);
                }
                return _encoder;
            }
        }

        /// <summary>
        /// Maps each code system to an encoder. Auto, Code39, Code39Extended, QR, Datamatrix and
        /// PDF417 share ZXingEncoder, which is given the system. The Code128 variants differ only
        /// in CharSet, and the rest have their own encoder classes. An unlisted system returns
        /// null.
        /// </summary>
        protected virtual EncoderBase GetEncoder(BarCodeSystem barCodeSystem)
        {
            switch (barCodeSystem)
            {
                case BarCodeSystem.Auto:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };

                case BarCodeSystem.Code2of5:
                    return new Code25Encoder();

                case BarCodeSystem.Code39:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };

                case BarCodeSystem.Code39Extended:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };

                // Plain Code128 leaves CharSet at the encoder's own default.
                case BarCodeSystem.Code128:
                    return new Code128Encoder();

                case BarCodeSystem.Code128A:
                    return new Code128Encoder() {  CharSet = Code128CharSet.A };

                case BarCodeSystem.Code128B:
                    return new Code128Encoder() { CharSet = Code128CharSet.B };

                case BarCodeSystem.Code128C:
                    return new Code128Encoder() { CharSet = Code128CharSet.C };

                case BarCodeSystem.EAN_8:
                    return new EAN8Encoder();

                case BarCodeSystem.EAN_13:
                    return new EAN13Encoder();

                case BarCodeSystem.QR:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };

                case BarCodeSystem.Datamatrix:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };

                case BarCodeSystem.PDF417:
                    return new ZXingEncoder { CodeSystem = barCodeSystem };
                case BarCodeSystem.RSS14:
                    return new RSS14Encoder();
                case BarCodeSystem.UPCA:
                    return new UPCAEncoder();
                case BarCodeSystem.UPCE:
                    return new UPCEEncoder();
                default:
                    break;
            }
            return null;
        }

        static List<TextPosition> _textPositions = new List<TextPosition>
        {
            TextPosition.Hide,
            TextPosition.Bottom,
            TextPosition.Top
        };
        /// <summary>
        /// 显示位置
        /// </summary>
        public List<TextPosition> TextPositions
        {
            get
            {
                return _textPositions;
            }
        }

        public TextPosition TextPosition
        {
            get
            {
                return Model.TextPosition;
            }
            set
            {
                if (Model.TextPosition != value)
                {
                    Model.TextPosition = value;
                    OnPropertyChanged(() => TextPosition);
                }
            }
        }

        /// <summary>
        /// Fixed scale applied by GetLength to the encoder's length.
        /// </summary>
        public int MinUnitWidth { get { return 4; } }
        /// <summary>
        /// 条码宽度
        /// </summary>
        public virtual double GetLength()
        {
            // The encoder is shared, so Text is copied into it before every use. For example, an
            // encoder length of 67 gives 67 × 4 = 268.
            BarCodeEncoder.Text = Text;
            return BarCodeEncoder.GetLength() * MinUnitWidth;
        }
        public virtual bool IsValid
        {
            get
            {
                BarCodeEncoder.Text = Text;
                return BarCodeEncoder.IsValid();
            }
        }

        /// <summary>
        /// 条码位图
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                // Text is copied in before the try, so only encoding and conversion failures are
                // caught. Any such failure, such as text the code system cannot encode, returns
                // null instead of a geometry.
                BarCodeEncoder.Text = Text;
                try
                {
                    bool[] matrix = BarCodeEncoder.Encode();
                    // The converter gets the encoder's own length, not the value scaled by
                    // MinUnitWidth.
                    return new BitMatrixToPathGeometryConverter().ToPathGeometry(matrix, BarCodeEncoder.GetLength());
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// The barcode drawn at that height, as wide as GetLength and with the text at FontSize.
        /// </summary>
        public ImageSource GetImageSource(double height)
        {
            // The view is sized before rendering. Its Width comes from GetLength, so it is four
            // times the encoder length.
            var barCodeView = new BarCodeView(this)
            {
                FontSize = FontSize,
                Height = height,
                Width = GetLength()
            };
            return Utils.ImageUtil.GetBitmapImage(barCodeView);
        }

        /// <summary>
        /// Default 6. In this file, only GetImageSource reads it, passing it on to the BarCodeView.
        /// </summary>
        double _fontSize = 6;
        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(() => FontSize);
                }
            }
        }

        TextAlignment _textAlignment = TextAlignment.Justify;
        public TextAlignment TextAlignment
        {
            get
            {
                return _textAlignment;
            }
            set
            {
                if (_textAlignment != value)
                {
                    _textAlignment = value;
                    OnPropertyChanged(() => TextAlignment);
                }
            }
        }
    }
}
