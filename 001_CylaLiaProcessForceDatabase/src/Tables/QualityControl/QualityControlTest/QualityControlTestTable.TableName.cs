namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    // The table's name, which the first commit does not give: the quality control test header the
    // add-on's queries and upgrade actions read (U_QcTestNo, U_ItemCode; its children DORBEFEN_QCT7, QCT10, QCT11).
    partial class QualityControlTestTable
    {
        protected override string TableName => "DORBEFEN_OQCT";
    }
}
