/*
 * Keeps a chart's axes, ignoring null and duplicate inserts. Any axis found in the collection
 * after an insert is taken out of its chart's DependentSeriesAxes. A plain Clear does nothing;
 * only RemoveItems empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a strongly typed list of <see cref="FTAxis"/> that can be accessed by index. 
    /// </summary>
    [ComVisible(false)]
    public class ChartAxisCollection : ObservableCollection<FTAxis>
    {
        #region Overrides

        bool isClearAllAxis;

        protected override void InsertItem(int index, FTAxis item)
        {
            if(item != null && !this.Contains(item))
            {
                base.InsertItem(index, item);
            }
            if (this.Contains(item))
            {
                // This runs for duplicates as well as for new axes, so re-adding an axis still
                // removes it from DependentSeriesAxes.
                if (item.Chart.DependentSeriesAxes.Contains(item))
                {
                    item.Chart.DependentSeriesAxes.Remove(item);
                }
            }
        }

        protected override void ClearItems()
        {
            // isClearAllAxis is true only while RemoveItems runs, so any other Clear call leaves
            // the axes in place.
            if (!isClearAllAxis)
                return;
            base.ClearItems();
        }
        #endregion

        #region Methods
        internal void RemoveItem(FTAxis axis, bool flag)
        {
            // When flag is false, the axis is kept and nothing changes.
            if (!flag)
                return;
            this.Remove(axis);
        }

        internal void RemoveItems()
        {
            isClearAllAxis = true;
            this.Clear();
            isClearAllAxis = false;
        }
        #endregion
    }
}
