using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Styles for the part of an axis between Start and End. A null Start or End stands for the
    /// edge of the visible range; the axis resolves both into Range. Each style left null keeps the
    /// axis's own style inside the range.
    /// </summary>
    public class ChartAxisRangeStyle
    {
        public object Start { get; set; }

        public object End { get; set; }

        internal DoubleRange Range { get; set; }

        public FTAxisLabelStyle LabelStyle { get; set; }

        public FTAxisGridLineStyle MajorGridLineStyle { get; set; }

        public FTAxisGridLineStyle MinorGridLineStyle { get; set; }

        public FTAxisTickStyle MajorTickStyle { get; set; }

        public FTAxisTickStyle MinorTickStyle { get; set; }
    }
}
