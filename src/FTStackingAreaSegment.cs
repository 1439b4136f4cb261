/*
 * Keeps the x value and the stack top and bottom of each point in one run of a stacking area, and
 * turns them into screen points for drawing. SetData widens the series' ranges. OnLayout builds
 * the outline along the tops and the closed fill from those points. OnDraw draws them. OnDraw
 * returns until OnLayout has built FillPoints, so the calls must run in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// A run of a stacking area: the region between the tops and the bottoms of its points' parts of the
    /// stack, outlined along the tops.
    /// </summary>
    public class FTStackingAreaSegment : BriteZoSegment
    {
        internal double[] XValues { get; private set; }

        internal double[] TopValues { get; private set; }

        internal double[] BottomValues { get; private set; }

        internal List<float> FillPoints { get; private set; }

        internal List<float> StrokePoints { get; private set; }

        internal void SetData(IList xValues, IList topValues, IList bottomValues)
        {
            // OnLayout reads all three arrays by the same index, so the top and bottom lists need
            // at least as many entries as the x list.
            XValues = xValues.Cast<double>().ToArray();
            TopValues = topValues.Cast<double>().ToArray();
            BottomValues = bottomValues.Cast<double>().ToArray();
            Empty = XValues.Length == 0;
            if (!Empty)
            {
                Series.XRange += DoubleRange.Union(XValues);
                // Bottoms count as well as tops, so the base of the area stays inside the y range.
                Series.YRange += DoubleRange.Union(TopValues.Concat(BottomValues).ToArray());
            }
        }

        /// <summary>
        /// The fill runs along the tops forward and back along the bottoms.
        /// </summary>
        public override void OnLayout()
        {
            if (XValues == null || XValues.Length == 0)
            {
                return;
            }

            FillPoints = new List<float>();
            StrokePoints = new List<float>();
            // The outline holds flat x, y pairs along the tops. For three points it holds 6
            // floats.
            for (int i = 0; i < XValues.Length; i++)
            {
                StrokePoints.Add(Series.TransformToVisibleX(XValues[i], TopValues[i]));
                StrokePoints.Add(Series.TransformToVisibleY(XValues[i], TopValues[i]));
            }

            // The fill copies the outline and then walks the bottoms backwards. Three points give
            // 12 floats, so the path closes without crossing itself.
            FillPoints.AddRange(StrokePoints);
            for (int i = XValues.Length - 1; i >= 0; i--)
            {
                FillPoints.Add(Series.TransformToVisibleX(XValues[i], BottomValues[i]));
                FillPoints.Add(Series.TransformToVisibleY(XValues[i], BottomValues[i]));
            }
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty || FillPoints == null)
            {
                return;
            }

            // Passing null for the outline when the stroke colour is empty or the width is not
            // positive draws the fill alone.
            drawing.DrawPath(FillPoints, ChartColor.IsEmpty(StrokeColor) || StrokeWidth <= 0 ? null : StrokePoints, Paint);
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            // Returns -1 for any touch, so hit testing reports no point in the run.
            return -1;
        }
    }
}
