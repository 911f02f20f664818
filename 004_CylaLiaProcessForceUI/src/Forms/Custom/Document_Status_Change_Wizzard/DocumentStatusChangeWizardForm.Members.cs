namespace CylaLia.ProcessForce.UI.Forms.Custom.Document_Status_Change_Wizzard
{
    public partial class DocumentStatusChangeWizardForm
    {
        /// <summary>The warehouses the wizard offers (the Select column is ticked for every row after loading).</summary>
        private readonly string whsQuery = @"SELECT 'N' AS ""Select"", ""WhsCode"", ""WhsName"" FROM ""OWHS"" ORDER BY ""WhsCode""";
    }
}
