/*
 * Describes the marker drawn at a trackball point: its size, shape, fill and border colours,
 * border width and visibility. By default it is a 4 by 4 ellipse with a 1-wide clear border, and
 * Color is left null.
 */
using UIKit;

namespace BriteZo.iOS
{
    public class BriteZoTrackballMarkerStyle
    {
        public BriteZoTrackballMarkerStyle()
        {
            Height = 4;
            Width = 4;
            MarkerType = BriteZoDataMarkerType.Ellipse;
            BorderWidth = 1;
            BorderColor = UIColor.Clear;
            Visible = true;
        }

        public UIColor Color { get; set; }

        public UIColor BorderColor { get; set; }

        public float BorderWidth { get; set; }

        public float Height { get; set; }

        public float Width { get; set; }

        public BriteZoDataMarkerType MarkerType { get; set; }

        public bool Visible { get; set; }

        internal BriteZoTrackballMarkerStyle Clone()
        {
            // Copies all seven properties into a new instance; the colour objects are shared by
            // reference, not duplicated.
            var markerStyle = new BriteZoTrackballMarkerStyle
            {
                Color = Color,
                BorderColor = BorderColor,
                BorderWidth = BorderWidth,
                Height = Height,
                Width = Width,
                MarkerType = MarkerType,
                Visible = Visible
            };
            return markerStyle;
        }
    }
}
