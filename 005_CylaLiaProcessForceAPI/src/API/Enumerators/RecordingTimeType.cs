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
    }
}
