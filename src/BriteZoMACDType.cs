namespace BriteZo.iOS
{
    /// <summary>
    /// What a MACD indicator draws: its MACD and signal lines, its histogram, or both.
    /// </summary>
    public enum BriteZoMACDType
    {
        Both,
        Line,
        Histogram
    }
}
