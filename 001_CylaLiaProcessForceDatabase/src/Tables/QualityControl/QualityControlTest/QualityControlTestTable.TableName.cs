namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    // The table's name, which the first commit does not give: the quality control test header the
    // add-on's queries and upgrade actions read (U_QcTestNo, U_ItemCode; its children DORBEFEN_QCT7, QCT10, QCT11).
    partial class QualityControlTestTable
    {
        protected override string TableName => "DORBEFEN_OQCT";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_QCTest";
    }
}
