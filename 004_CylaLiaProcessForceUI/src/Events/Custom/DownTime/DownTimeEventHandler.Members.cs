namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    public partial class DownTimeEventHandler
    {
        /// <summary>
        /// The resource lines of a manufacturing order (@DocEntry) for the selector: the line
        /// (hidden), its operation and resource with their names, and the order's DocEntry and
        /// DocNum (hidden); only the lines of the resource @RscCode when one is given.
        /// </summary>
        private const string ResourceQuery =
            @"select t0.""U_LineNum"", t0.""U_OprCode"", t1.""U_OprName"", t0.""U_RscCode"", t2.""U_RscName"", t3.""DocEntry"", t3.""DocNum"" from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_OMOR"" t3 on t3.""DocEntry"" = t0.""DocEntry""
left join ""@DORBEFEN_OOPR"" t1 on t0.""U_OprCode"" = t1.""U_OprCode""
left join ""@DORBEFEN_ORSC"" t2 on t0.""U_RscCode"" = t2.""U_RscCode""
where t0.""DocEntry"" = @DocEntry and (@RscCode = '' or t0.""U_RscCode"" = @RscCode)
order by t0.""U_LineNum""";
    }
}
