using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Style of the line that joins a data point to its label. The colour starts empty, which makes
    /// each label use its point's colour. ConnectorHeight is the line length before density
    /// scaling (0 draws no line), and ConnectorRotationAngle its direction in degrees; while the
    /// angle is NaN the actual angle is 0 (horizontal) for a transposed series and 90 (upward)
    /// otherwise.
    /// </summary>
    public class FTConnectorLineStyle : FTLineStyle
    {
        NSArray dashes;
        float connectorHeight;
        float connectorRotationAngle = float.NaN;

        internal FTConnectorLineStyle(BriteZoDataMarker dataMarker)
        {
            DataMarker = dataMarker;
            LineColor = ChartColor.CreateEmtpy();
        }

        internal BriteZoDataMarker DataMarker { get; }

        public NSArray Dashes
        {
            get
            {
                return this.dashes;
            }
            set
            {
                if (this.dashes == value)
                {
                    return;
                }

                this.dashes = value;
                OnPropertyChanged(false, "Dashes");
            }
        }

        public float ConnectorHeight
        {
            get
            {
                return this.connectorHeight;
            }
            set
            {
                if (this.connectorHeight == value)
                {
                    return;
                }

                this.connectorHeight = value;
                OnPropertyChanged(true, "ConnectorHeight");
            }
        }

        public float ConnectorRotationAngle
        {
            get
            {
                return this.connectorRotationAngle;
            }
            set
            {
                if (this.connectorRotationAngle.Equals(value))
                {
                    return;
                }

                this.connectorRotationAngle = value;
                OnPropertyChanged(true, "ConnectorRotationAngle");
            }
        }

        internal float ActualConnectorRotationAngle
        {
            get
            {
                if (!float.IsNaN(this.connectorRotationAngle))
                {
                    return this.connectorRotationAngle;
                }

                return DataMarker?.Series != null && DataMarker.Series.IsActualTransposed ? 0f : 90f;
            }
        }
    }
}
