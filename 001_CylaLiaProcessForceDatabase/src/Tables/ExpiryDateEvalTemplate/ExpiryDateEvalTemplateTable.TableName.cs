namespace CylaLia.ProcessForce.Database.Tables.ExpiryDateEvalTemplate
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its Remarks
    // field in DORBEFEN_OEET under the UDO DORBEFEN_EvalTemplate.
    partial class ExpiryDateEvalTemplateTable
    {
        protected override string TableName => "DORBEFEN_OEET";

        protected override string ObjectCode => "DORBEFEN_EvalTemplate";
    }
}
