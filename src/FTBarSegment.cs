namespace BriteZo.iOS
{
    /// <summary>
    /// A bar: a column segment of a transposed series, whose axes turn it on its side.
    /// </summary>
    public class FTBarSegment : FTColumnSegment
    {
    }
}
