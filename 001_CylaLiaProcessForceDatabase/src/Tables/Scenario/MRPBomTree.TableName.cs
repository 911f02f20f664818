namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    // The table's name, which no file gives: a judgement after the class (the MRP run's BOM tree, "O" and
    // three letters as the add-on's tables are named; not one of the scenario's SCE lines, as it is no
    // child of DORBEFEN_OSCE). A table without object: the install makes no user object for it.
    partial class MRPBOMTree
    {
        protected override string TableName => "DORBEFEN_OMBT";
    }
}
