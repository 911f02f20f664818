namespace CylaLia.ProcessForce.Database.Tables.MRPLink
{
    // The table's name, which no file gives: the upgrade action DeleteOldMRPLinkObjects removes the MRP
    // link's old user object DORBEFEN_MRPLink, and this class registers its object under its table's name
    // (RegisteredUDOName = TableName, the object code falling back to it); a judgement: the table keeps
    // that name. It is a table without object now: the install makes no user object for it.
    partial class MRPLinkTable
    {
        protected override string TableName => "DORBEFEN_MRPLink";
    }
}
