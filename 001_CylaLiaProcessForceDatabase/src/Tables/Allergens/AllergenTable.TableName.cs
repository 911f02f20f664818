namespace CylaLia.ProcessForce.Database.Tables.Allergens
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OALG
    // with U_Code and U_AlgCode, and an upgrade action names it with its code DORBEFEN_Allergen.
    partial class AllergenTable
    {
        protected override string TableName => "DORBEFEN_OALG";

        protected override string ObjectCode => "DORBEFEN_Allergen";
    }
}
