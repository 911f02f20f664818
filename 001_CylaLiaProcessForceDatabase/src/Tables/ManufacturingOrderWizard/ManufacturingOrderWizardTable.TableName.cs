namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    // The table's name, which the first commit does not give: the header of the children it lists,
    // which the first commit names DORBEFEN_MOW1, MOW2, MOW3, MOW11 and MOW22 (a header DORBEFEN_OXXX
    // has the children DORBEFEN_XXX1, ..., as everywhere else here).
    partial class ManufacturingOrderWizardTable
    {
        protected override string TableName => "DORBEFEN_OMOW";
    }
}
