/*
 * Holds one data point's marker and label state and draws it through its owning series. Layout
 * code stores the point position with SetData and fills in the connector endpoints, the label
 * position and the label text. OnDraw then picks the index to draw with and writes it into the
 * series' shared DataMarker. It asks the series to draw the connector line and the marker, and
 * DrawLabel then either has the DataMarker draw the text or places the custom View on the series'
 * marker layer. Nothing is drawn when Series or its DataMarker is null.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the Data Marker label.
    /// </summary>
    public class DataMarkerLabel
    {
        internal bool InVisibleRange { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMarkerLabel"/> class.
        /// </summary>
        public DataMarkerLabel()
        {
            // Marker defaults are a 7 by 7 ellipse with a border width of 1, kept until a caller
            // sets other values.
            this.MarkerColor = ChartColor.CreateEmtpy();
            this.MarkerBorderColor = ChartColor.CreateEmtpy();
            this.MarkerBorderWidth = 1;
            this.MarkerWidth = 7;
            this.MarkerHeight = 7;
            this.MarkerType = BriteZoDataMarkerType.Ellipse;

            // The point lists start empty rather than null, so enumerating them before any points
            // are added finds nothing instead of failing.
            this.XPoints = new List<float>();
            this.YPoints = new List<float>();
            this.CustomBackColor = ChartColor.CreateEmtpy();
            this.CustomMarkerColor = ChartColor.CreateEmtpy();
            this.BackgroundColor = ChartColor.CreateEmtpy();
        }

        /// <summary>
        /// Colour handed to the series when OnDraw draws the connector line; it has no default and
        /// stays null until set.
        /// </summary>
        internal UIColor ConnectorLineColor
        {
            get; set;
        }

        /// <summary>
        /// Gets the xposition.
        /// </summary>
        public double XPosition { get; internal set; }


        /// <summary>
        /// Gets the yposition.
        /// </summary>
        public double YPosition { get; internal set; }

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>      
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public object Data { get; internal set; }

        internal List<float> XPoints { get; set; }

        /// <summary>
        /// Gets or sets the color of the label background.
        /// </summary>      
        public UIColor BackgroundColor { get; set; }

        internal UIColor CustomBackColor { get; set; }

        internal List<float> YPoints { get; set; }

        /// <summary>
        /// Connector endpoints are passed to the series unchanged, with no offset added here.
        /// </summary>
        internal PointF LineStartPoint { get; set; }

        internal PointF LineEndPoint { get; set; }

        /// <summary>
        /// Where the label text is drawn, and where a custom View's frame origin is placed.
        /// </summary>
        internal PointF LabelPositionPoint { get; set; }

        internal PointF MarkerPositionPoint { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this DataMarkerLabel is empty or not.
        /// </summary>
        internal bool IsEmpty { get; set; }

        internal string CustomLabel { get; set; }

        internal UIColor CustomMarkerColor { get; set; }

        /// <summary>
        /// Gets value in the FTDataMarkerLabelStyle type. 
        /// </summary>
        /// <value>The actual label style.</value>
        internal FTDataMarkerLabelStyle ActualLabelStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the label.
        /// </summary>
        public FTDataMarkerLabelStyle LabelStyle { get; set; }

        internal ChartGradientColor GradientColor { get; set; }

        internal ChartGradient Gradient { get; set; }

        /// <summary>
        /// Gets and sets the series of the data marker label.
        /// </summary>
        internal FTSeries Series { get; set; }

        /// <summary>
        /// Gets or sets the color of Label.
        /// </summary>
        public UIColor MarkerColor { get; set; }

        /// <summary>
        /// Gets or sets the border color of Label.
        /// </summary>
        public UIColor MarkerBorderColor { get; set; }

        /// <summary>
        /// Gets or sets the border Width of Label.
        /// </summary>
        public double MarkerBorderWidth { get; set; }

        /// <summary>
        /// Gets or sets the Width of the marker.
        /// </summary>
        public double MarkerWidth { get; set; }

        /// <summary>
        /// Gets or sets the Height of the marker.
        /// </summary>
        public double MarkerHeight { get; set; }

        /// <summary>
        /// Gets or sets the marker type to be applied for the data marker in <b><see cref="BriteZo"/></b>.
        /// See <see cref="BriteZoDataMarkerType"/> for the supported list of marker types.
        /// </summary>     
        public BriteZoDataMarkerType MarkerType { get; set; }

        /// <summary>
        /// Gets the index of the data marker label.
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        /// Gets the sum of <b>Y</b> values for corresponding segment for all series attached with <b>BriteZo</b>.
        /// </summary>      
        public double GrandTotal { get; internal set; }

        /// <summary>
        /// Gets or sets a specific view as data marker label.
        /// </summary>
        public UIView View
        {
            get; set;
        }

        /// <summary>
        /// Stores the point's position; OnDraw casts both values to float and passes them to the
        /// series as the marker position.
        /// </summary>
        internal void SetData(double xpos, double ypos)
        {
            this.XPosition = xpos;
            this.YPosition = ypos;
        }

        /// <summary>
        /// Draws the connector, then the marker, then the label, so text drawn later on the same
        /// context is painted over the marker.
        /// </summary>
        internal void OnDraw(DrawingContext drawingCtx, int index)
        {
            if (this.Series == null || this.Series.DataMarker == null)
            {
                return;
            }

            #region pos
            var xpos = (float)this.XPosition;
            var ypos = (float)this.YPosition;
            #endregion


            #region Marker
            var connectorLine = this.Series.DataMarker.ConnectorLineStyle;

            // Range and financial series keep the index the caller passed, and any other series
            // replaces it with this label's own Index. For example, with a caller index of 3 and
            // Index 5, the other series draw with 5 while a range series draws with 3. The chosen
            // value is written to the shared DataMarker.Index before any drawing call.
            if (this.Series is FTRangeSeries || this.Series is FTFinancialSeries)
            {
                this.Series.DataMarker.Index = index;
            }
            else
            {
                this.Series.DataMarker.Index = this.Index;
                index = this.Index;
            }

            // The connector needs a style, a positive ConnectorHeight and labels turned on. With
            // ConnectorHeight 0 or ShowLabel false no line is drawn, even if the endpoints are
            // set.
            if (connectorLine != null &&
                connectorLine.ConnectorHeight > 0 &&
                this.Series.DataMarker.ShowLabel)
            {
                this.Series.DrawConnectorLine(drawingCtx.Context, this.LineStartPoint.X, this.LineStartPoint.Y, this.LineEndPoint.X, this.LineEndPoint.Y, this.ConnectorLineColor, index);
            }

            // This check is independent of the label check, so ShowMarker false with ShowLabel
            // true still draws the connector and the label.
            if (this.Series.DataMarker.ShowMarker)
            {
                this.Series.DrawMarker(drawingCtx.Context, xpos, ypos, index);
            }

            #endregion

            #region Label
            if (!this.Series.DataMarker.ShowLabel)
                return;

            // The label goes to LabelPositionPoint, not to the marker position held in XPosition
            // and YPosition.
            this.DrawLabel(drawingCtx, index, (float)this.LabelPositionPoint.X, (float)this.LabelPositionPoint.Y);
            #endregion
        }

        internal void DrawLabel(DrawingContext drawingCtx, int index, float xpos, float ypos)
        {
            // Both guards also apply to the custom View: with a null ActualLabelStyle or an empty
            // Label, the View is neither positioned nor added.
            if (this.ActualLabelStyle == null || string.IsNullOrEmpty(this.Label))
            {
                return;
            }

            if (this.View == null)
            {
                // The shared DataMarker draws the text with this label's BackgroundColor and the
                // chosen index.
                this.Series.DataMarker.DrawLabel(drawingCtx.Context, this.Label, xpos, ypos, this.BackgroundColor, index);
            }
            else
            {
                // The View keeps its current size and only its origin moves to LabelPositionPoint;
                // the float coordinates are converted to NFloat for CGRect.
                this.View.Frame = new CGRect(
                    (NFloat)this.LabelPositionPoint.X,
                    (NFloat)this.LabelPositionPoint.Y,
                    this.View.Frame.Size.Width,
                    this.View.Frame.Size.Height);

                // In UIKit, adding a view that already has a superview moves it, and re-adding it
                // to the same superview brings it to the front. Each redraw therefore leaves one
                // copy on the series' marker layer.
                this.Series.SeriesDataMarkerRenderer.AddSubview(this.View);
            }
        }

    }
}
