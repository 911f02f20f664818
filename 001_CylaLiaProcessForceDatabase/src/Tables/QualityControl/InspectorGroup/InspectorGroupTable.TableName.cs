namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectorGroup
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OING
    // with U_InsGrpCode, this class's inspector group code.
    partial class InspectorGroupTable
    {
        protected override string TableName => "DORBEFEN_OING";
    }
}
