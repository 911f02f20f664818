/*
 * Resource rate kinds: Unknown is the zero default, followed by fixed durations, time per piece
 * and pieces per time, each in seconds, minutes and hours.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum ResourceRateType
    {
        Unknown,
        FixedSeconds,
        FixedMinutes,
        FixedHours,
        SecondsPerPiece,
        MinutesPerPiece,
        HoursPerPiece,
        PiecesPerSecond,
        PiecesPerMinute,
        PiecesPerHour,
    }
}
