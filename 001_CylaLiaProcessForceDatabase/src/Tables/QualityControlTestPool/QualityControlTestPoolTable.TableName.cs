namespace CylaLia.ProcessForce.Database.Tables.QualityControlTestPool
{
    // The table's name, which the first commit does not give: the test pool screen binds
    // @DORBEFEN_OQCP, and the add-on's queries read it with U_QcTestPoolNo.
    partial class QualityControlTestPoolTable
    {
        protected override string TableName => "DORBEFEN_OQCP";
    }
}
