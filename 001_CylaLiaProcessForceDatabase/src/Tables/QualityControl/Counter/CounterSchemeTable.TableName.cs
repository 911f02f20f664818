namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Counter
{
    // The table's name, which the first commit does not give: SetDefaultQCCountersOption creates the
    // counter scheme object DORBEFEN_OCTR and reads @DORBEFEN_OCTR.
    partial class CounterSchemeTable
    {
        protected override string TableName => "DORBEFEN_OCTR";
    }
}
