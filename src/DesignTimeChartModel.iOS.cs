/*
 * Sample point for design-time data: a Y value paired with either a string X or a Date. Each
 * constructor leaves the other unset, so X stays null or Date stays default(DateTime).
 */
using System;

namespace BriteZo.iOS
{
    internal class DesignTimeChartModel
    {
        #region Public Properties

        public string X { get; set; }

        public double Y { get; set; }

        public DateTime Date { get; set; }

        #endregion

        #region Constructors

        public DesignTimeChartModel(string x, double y)
        {
            X = x;
            Y = y;
        }

        public DesignTimeChartModel(DateTime x, double y)
        {
            Date = x;
            Y = y;
        }

        #endregion
    }
}
