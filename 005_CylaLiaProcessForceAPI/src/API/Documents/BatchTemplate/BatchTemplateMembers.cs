namespace CylaLia.ProcessForce.API.Documents.BatchTemplate
{
    /// <summary>
    /// The placeholders a batch number template is written with, as the template screen's buttons
    /// append them (the same texts the serial number and expiry date templates use).
    /// </summary>
    public static class BatchTemplateMembers
    {
        public const string ManufacturingOrderReferenceDocNum = "%MORDN%";
        public const string ProductionInstructionCardReferenceDocNum = "%PORDN%";
        public const string Classification = "%Classification%";
        public const string Counter = "%Counter%";
        public const string Date = "%Date%";
        public const string ItemCode = "%ItemCode%";
    }
}
