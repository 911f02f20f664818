namespace CylaLia.ProcessForce.Database.Tables.QualityControlTestPool
{
    // The table's name, which the first commit does not give: the test pool screen binds
    // @DORBEFEN_OQCP, and the add-on's queries read it with U_QcTestPoolNo.
    partial class QualityControlTestPoolTable
    {
        protected override string TableName => "DORBEFEN_OQCP";
        // The object's code: the pool screen's type, under which its initializer and context menu
        // handler load and pick its numbering series and the batch details screen opens a pool.
        protected override string ObjectCode => "DORBEFEN_QCPool";
    }
}
