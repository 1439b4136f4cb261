using System.Linq;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Selects data points (or whole series, with EnableSeriesSelection) on a tap. The chart's delegate is
    /// asked first through WillDataPointSelect, which may cancel; a tap on the selected point deselects it;
    /// once the series has recoloured itself, DidDataPointSelect tells the delegate.
    /// </summary>
    public class BriteZoSelectionBehavior : BriteZoBehavior
    {
        public BriteZoSelectionBehavior()
        {
            TapGesture = new UITapGestureRecognizer(InternalTapWithGestureRecognizer);
            TapGesture.NumberOfTapsRequired = 1;
        }

        internal UITapGestureRecognizer TapGesture { get; set; }

        /// <summary>
        /// Selects the point under the tap in the topmost visible series that allows point selection, or
        /// deselects it when it is already selected.
        /// </summary>
        public virtual void TapWithGestureRecognizer(UITapGestureRecognizer tapGestureRecognizer)
        {
            if (Chart == null || tapGestureRecognizer == null)
            {
                return;
            }

            CGPoint location = tapGestureRecognizer.LocationInView(Chart);
            foreach (FTSeries series in Chart.VisibleSeries.Reverse())
            {
                if (!series.EnableDataPointSelection && !Chart.EnableSeriesSelection)
                {
                    continue;
                }

                int index = series.DataPointIndexAtPoint(location);
                if (index < 0 || index >= series.DataCount)
                {
                    continue;
                }

                if (Chart.EnableSeriesSelection)
                {
                    SelectSeries(series);
                    return;
                }

                var changing = new BriteZoSelectionChangingInfo
                {
                    SelectedSeries = series,
                    SelectedDataPointIndex = series.SelectedDataPointIndex == index ? -1 : index,
                    PreviousSelectedSeries = series,
                    PreviousSelectedIndex = series.SelectedDataPointIndex
                };
                Chart.Delegate?.WillDataPointSelect(Chart, changing);
                if (changing.Cancel)
                {
                    return;
                }

                series.SelectedDataPointIndex = changing.SelectedDataPointIndex;
                return;
            }
        }

        /// <summary>
        /// Called by a series once it has recoloured itself for a new selection.
        /// </summary>
        internal void DidRaiseSeries(FTSeries series, int selectedIndex, int previousIndex)
        {
            Chart?.Delegate?.DidDataPointSelect(Chart, new BriteZoSelectionInfo
            {
                SelectedSeries = series,
                SelectedDataPointIndex = selectedIndex,
                PreviousSelectedSeries = series,
                PreviousSelectedIndex = previousIndex
            });
        }

        internal override void OnBeforeSetChart(BriteZo beforeChart)
        {
            if (beforeChart == Chart)
            {
                return;
            }

            if (Chart != null && Chart.GestureRecognizers.Contains(TapGesture))
            {
                Chart.RemoveGestureRecognizer(TapGesture);
            }
        }

        internal override void OnAfterSetChart()
        {
            if (Chart == null || (Chart.GestureRecognizers != null && Chart.GestureRecognizers.Contains(TapGesture)))
            {
                return;
            }

            Chart.AddGestureRecognizer(TapGesture);
        }

        /// <summary>
        /// A tap reaches the selection here unless the chart's own recognizer or a tooltip behaviour that
        /// needs the same taps hands it on, so that one tap selects once.
        /// </summary>
        private void InternalTapWithGestureRecognizer(UITapGestureRecognizer tapGestureRecognizer)
        {
            if (Chart == null)
            {
                return;
            }

            bool chartHandsOn = Chart.GestureRecognizers.Contains(Chart.TapGestureRecognizer) && Chart.TapGestureRecognizer.NumberOfTapsRequired == TapGesture.NumberOfTapsRequired;
            BriteZoTooltipBehavior tooltip = Chart.TooltipBehavior();
            bool tooltipHandsOn = tooltip != null && tooltip.TapGesture.NumberOfTapsRequired == TapGesture.NumberOfTapsRequired && tooltip.TapGesture.NumberOfTouchesRequired == TapGesture.NumberOfTouchesRequired;
            if (chartHandsOn || tooltipHandsOn)
            {
                return;
            }

            TapWithGestureRecognizer(tapGestureRecognizer);
        }

        private void SelectSeries(FTSeries series)
        {
            bool select = !series.IsSelected;
            foreach (FTSeries item in Chart.Series)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                    item.UpdateColor();
                }
            }

            series.IsSelected = select;
            series.UpdateColor();
        }
    }
}
