namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    // The table's name, which the first commit does not give: QualityControlTestTable's child tables are numbered
    // in the order it lists them (DORBEFEN_QCT2 batches and QCT3 serial numbers, as the add-on reads them with U_SysNumber, and QCT7 attachments, as its own class names it).
    partial class QualityControlTestItemsTable
    {
        protected override string TableName => "DORBEFEN_QCT6";
    }
}
