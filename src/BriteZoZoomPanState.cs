namespace BriteZo.iOS
{
    /// <summary>
    /// The stage of a zoom or pan gesture that a delegate is told about.
    /// </summary>
    public enum BriteZoZoomPanState
    {
        Start,
        Progress,
        End
    }
}
