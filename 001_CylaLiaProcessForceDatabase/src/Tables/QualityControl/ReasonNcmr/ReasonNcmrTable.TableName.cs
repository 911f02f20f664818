namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ReasonNcmr
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ORNN
    // with U_NcmrRsnCode, the reasons of non-conformance reports this class holds.
    partial class ReasonNcmrTable
    {
        protected override string TableName => "DORBEFEN_ORNN";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_ReasonNcmr";
    }
}
