using System.Windows;
using System.Windows.Media;

namespace Norlenex.BarCodes
{
    /// <summary>
    /// Draws encoded modules as a geometry, one unit square per dark module.
    /// </summary>
    public class BitMatrixToPathGeometryConverter
    {
        /// <summary>
        /// The modules are read in rows of width, so a linear code given its own length is one row.
        /// </summary>
        public PathGeometry ToPathGeometry(bool[] matrix, int width)
        {
            PathGeometry geometry = new PathGeometry();
            for (int i = 0; i < matrix.Length; i++)
            {
                if (matrix[i])
                {
                    geometry.AddGeometry(new RectangleGeometry(new Rect(i % width, i / width, 1, 1)));
                }
            }
            return geometry;
        }
    }
}
