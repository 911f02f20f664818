namespace CylaLia.ProcessForce.Database.Tables.ActionFacts
{
    // The table's name, which no file gives: a judgement after the class (the action facts log, "O" and
    // three letters as the add-on's tables are named). A table without object: the install makes no
    // user object for it.
    partial class ActionFactsTable
    {
        protected override string TableName => "DORBEFEN_OACF";
    }
}
