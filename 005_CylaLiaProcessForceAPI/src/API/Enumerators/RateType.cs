namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How a resource time is given (U_QueueRate, U_SetupRate, U_RunRate, U_StockRate of the
    /// resources and routing operation resources: FS, FM, FH fixed, SPP, MPP, HPP per piece, PPS,
    /// PPM, PPH pieces per). The numbers are those of the chart's rate type.
    /// </summary>
    public enum RateType
    {
        [DatabaseValue("FS")]
        FixedSeconds = 1,
        [DatabaseValue("FM")]
        FixedMinutes,
        [DatabaseValue("FH")]
        FixedHours,
        [DatabaseValue("SPP")]
        SecondsPerPiece,
        [DatabaseValue("MPP")]
        MinutesPerPiece,
        [DatabaseValue("HPP")]
        HoursPerPiece,
        [DatabaseValue("PPS")]
        PiecesPerSecond,
        [DatabaseValue("PPM")]
        PiecesPerMinute,
        [DatabaseValue("PPH")]
        PiecesPerHour,
    }
}
