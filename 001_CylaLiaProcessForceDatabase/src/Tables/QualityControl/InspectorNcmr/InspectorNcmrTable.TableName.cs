namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectorNcmr
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OINN
    // with U_NcmrInsCode, the inspectors of non-conformance reports this class holds.
    partial class InspectorNcmrTable
    {
        protected override string TableName => "DORBEFEN_OINN";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_InsNcmr";
    }
}
