namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Findings
{
    // The table's name, which the first commit does not give: the header of the one child it lists,
    // ClassesTable, whose archive table the first commit names DORBEFEN_AIFN1 (so the child is
    // DORBEFEN_IFN1 and its header DORBEFEN_OIFN); the inspection reading screen reads the findings'
    // Code and U_Description from "@DORBEFEN_OIFN". The object's code is the type of the screen that
    // edits it (DORBEFEN_InsFind), as for the other objects whose class gives none.
    partial class FindingsTable
    {
        protected override string TableName => "DORBEFEN_OIFN";
        protected override string ObjectCode => "DORBEFEN_InsFind";
    }
}
