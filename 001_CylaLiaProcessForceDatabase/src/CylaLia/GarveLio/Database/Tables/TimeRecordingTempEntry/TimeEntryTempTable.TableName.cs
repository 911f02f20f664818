namespace CylaLia.GarveLio.Database.Tables.TimeRecordingTempEntry
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its Remark
    // field in DORBEFEN_OTRT under the UDO DORBEFEN_TimeTempEntr.
    partial class TimeEntryTempTable
    {
        protected override string TableName => "DORBEFEN_OTRT";

        protected override string ObjectCode => "DORBEFEN_TimeTempEntr";
    }
}
