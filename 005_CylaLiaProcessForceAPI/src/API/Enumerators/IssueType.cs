namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Codes of how a resource line is issued (U_IssueType of DORBEFEN_MOR16, a text field as on the bill's and
    /// the operation's resource lines; 001 fills it from the resource's issue method, "M" by default).
    /// </summary>
    public static class IssueType
    {
        /// <summary>The default 001 gives every resource line (the BOM technology screen names it Machine).</summary>
        public const string Machine = "M";
        /// <summary>A resource whose work time is recorded. A judgement: no file gives its code; "W" is read from its name.</summary>
        public const string Work = "W";
        /// <summary>A resource line whose time is corrected for the whole order (the order screen keeps its issue type
        /// cell locked while such lines count). A judgement: "B", the code the order screen's and the BOM technology screen's
        /// resource checks compare with in the same rule.</summary>
        public const string GlobalCorrection = "B";
        /// <summary>A resource line whose time is recorded from the order as planned (the order's "time recording" entry).
        /// A judgement: "B", the backflush code of the order's material lines, read as the automatic issue.</summary>
        public const string Auto = "B";
        /// <summary>A resource line whose time is recorded per operation when asked (the operation's "time recording" entry).
        /// A judgement: "M", the manual code of the order's material lines and 001's default.</summary>
        public const string AsRequired = "M";
    }
}
