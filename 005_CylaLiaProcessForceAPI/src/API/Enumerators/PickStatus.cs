namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// The statuses of a pick order or pick receipt (their U_Status: O, S, C, as the tables of 001 list them).
    /// </summary>
    // A judgement: S, the one status the screens name apart from open and closed, is the released one.
    public static class PickStatus
    {
        public const string Open = "O";
        public const string Released = "S";
        public const string Closed = "C";
    }
}
