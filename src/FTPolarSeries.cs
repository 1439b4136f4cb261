namespace BriteZo.iOS
{
    /// <summary>
    /// Polar series: its points joined around the centre of a polar chart.
    /// </summary>
    public class FTPolarSeries : FTPolarRadarSeriesBase
    {
    }
}
