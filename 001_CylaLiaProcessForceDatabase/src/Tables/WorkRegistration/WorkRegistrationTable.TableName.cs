namespace CylaLia.ProcessForce.Database.Tables.WorkRegistration
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OWRG under the UDO DORBEFEN_WorkReg.
    partial class WorkRegistrationTable
    {
        protected override string TableName => "DORBEFEN_OWRG";

        protected override string ObjectCode => "DORBEFEN_WorkReg";
    }
}
