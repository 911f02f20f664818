namespace CylaLia.ProcessForce.UI.Events.Custom.DocumentStatusChangeWizard
{
    public partial class DocumentStatusChangeWizzardEventHandler
    {
        /// <summary>
        /// The stylesheet that turns the MOR selector's record set into the grid's data table (the wizard
        /// fills its order grid from the same selector query as the MOR selector and close orders screens).
        /// </summary>
        private static readonly string xslFilePath = CylaLia.ProcessForce.UI.Forms.Custom.MORSelector.MORSelectorForm.xslFilePath;
    }
}
