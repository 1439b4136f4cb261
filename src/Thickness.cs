/*
 * Holds four float edge values: left, top, right and bottom.
 */
namespace BriteZo.iOS
{
    internal struct Thickness
    {
        #region Properties

        internal float Left { get; set; }

        internal float Right { get; set; }

        internal float Top { get; set; }
        
        internal float Bottom { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Chaining to this() zero-initializes the struct so its auto-properties can be assigned;
        /// the parameters come in left, top, right, bottom order.
        /// </summary>
        internal Thickness(float left, float top, float right, float bottom)
            : this()
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        #endregion
    }
}
