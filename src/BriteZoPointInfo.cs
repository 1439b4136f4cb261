using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the point info object for trackball.
    /// </summary>
    public class BriteZoPointInfo : NSObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoPointInfo"/> class.
        /// </summary>
        public BriteZoPointInfo()
            : base()
        {
            // Point infos are visible by default. Setting Visible to false from
            // DidTrackballLabelsGenerate is how a handler can drop one.
            this.Visible = true;
            this.IsPreviousPointInfo = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the instance of the label style of the trackball.
        /// </summary>
        public BriteZoTrackballLabelStyle LabelStyle { get; internal set; }

        /// <summary>
        /// Gets the instance of the marker style of the trackball.
        /// </summary>
        public BriteZoTrackballMarkerStyle MarkerStyle { get; internal set; }

        /// <summary>
        /// Gets the instance of the series.
        /// </summary>
        public FTCartesianSeries Series { get; internal set; }

        /// <summary>
        /// Gets or sets the X-value.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the Y-value.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Gets or sets the color of the trackball.
        /// </summary>
        public UIColor Color { get; set; }

        /// <summary>
        /// Gets the actual data of the trackball.
        /// </summary>
        public object Data { get; internal set; }

        /// <summary>
        /// Gets or sets the label of the text.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the visible.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not the previous point info.
        /// </summary>
        internal bool IsPreviousPointInfo { get; set; }

        /// <summary>
        /// Gets the custom view of the trackball.
        /// </summary>
        internal UIView CustomView { get; set; }

        /// <summary>
        /// Gets the view of the trackball.
        /// </summary>
        internal BriteZoTrackballView View { get; set; }

        /// <summary>
        /// Exported as "index" so the value can be reached through Objective-C key lookups.
        /// </summary>
        [Export("index")]
        internal int Index { get; set; }

        internal double XValue { get; set; }

        internal BriteZoSegment Segment { get; set; }

        internal CGRect LabelBackgroundRect { get; set; }

        internal CGRect LabelGroupBackgroundRect { get; set; }

        internal bool IsFinancialSeries { get; set; }

        internal int GroupedIndex { get; set; }

        /// <summary>
        /// Holds the point infos merged into one grouped label, with GroupedIndex giving this
        /// entry's position in that group.
        /// </summary>
        internal List<BriteZoPointInfo> GroupedInfo { get; set; }

        internal CGRect MarkerRect { get; set; }

        #endregion Properties
    }
}
