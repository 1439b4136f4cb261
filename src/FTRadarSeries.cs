/*
 * Declares a radar series that adds nothing to its polar base.
 */
namespace BriteZo.iOS;

public class FTRadarSeries : FTPolarSeries
{
}
