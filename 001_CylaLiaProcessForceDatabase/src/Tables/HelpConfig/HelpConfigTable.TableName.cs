namespace CylaLia.ProcessForce.Database.Tables.HelpConfig
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OHCF
    // with this class's fields (two of its three).
    partial class HelpConfigTable
    {
        protected override string TableName => "DORBEFEN_OHCF";
    }
}
