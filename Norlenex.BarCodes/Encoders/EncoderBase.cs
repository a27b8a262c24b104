using System;

namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// Turns Text into the modules of one barcode symbology.
    /// </summary>
    public abstract class EncoderBase
    {
        public string Text { get; set; }

        /// <summary>
        /// The modules, true for dark, left to right and with no quiet zone. A two-dimensional
        /// symbol gives its rows end to end. Throws when Text can't be encoded.
        /// </summary>
        public abstract bool[] Encode();

        /// <summary>
        /// The width of the symbol in modules.
        /// </summary>
        public virtual int GetLength()
        {
            return this.Encode().Length;
        }

        /// <summary>
        /// Whether Text can be encoded in the symbology; never throws.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                this.Encode();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
