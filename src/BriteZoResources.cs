namespace BriteZo.iOS
{
    /// <summary>
    /// The texts that the chart shows for its own labels.
    /// </summary>
    internal static class BriteZoResources
    {
        internal static string Week => "Week";

        internal static string W => "W";

        internal static string Q1 => "Q1";

        internal static string Q3 => "Q3";

        internal static string Median => "Median";

        internal static string Minimum => "Minimum";

        internal static string Maximum => "Maximum";

        internal static string Others => "Others";
    }
}
