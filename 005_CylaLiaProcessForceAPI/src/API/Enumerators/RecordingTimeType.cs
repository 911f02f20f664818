namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Time type of a time recording line (U_TimeType of DORBEFEN_OTR1 / ATR1, one letter): the
    /// phases of a manufacturing order operation as the scheduling board reads the booked times
    /// (S setup, L stock, R run, Q queue).
    /// </summary>
    public enum RecordingTimeType
    {
        [DatabaseValue("Q")]
        Queue,
        [DatabaseValue("S")]
        Setup,
        [DatabaseValue("R")]
        Run,
        [DatabaseValue("L")]
        Stock,
        // Time types the screens' right-click checks name (scrap and rework lines on the recording,
        // employee and machine lines on the adjustment) and whose one-letter codes no file gives: a
        // judgement, no code, so no stored line is of them and those checks offer nothing.
        Scrap,
        Rework,
        Employee,
        Machine,
        // The order screen's right-click names: the setup (its operation entry's "pre-aggregation") and the
        // stock time (its "transfer", its resource entry's "storage").
        [DatabaseValue("S")]
        PreAggregation = Setup,
        [DatabaseValue("L")]
        Transfer = Stock,
        [DatabaseValue("L")]
        Storage = Stock,
    }
}
