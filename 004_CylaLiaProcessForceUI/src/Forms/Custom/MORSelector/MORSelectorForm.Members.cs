namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSelector
{
    using Core.UI.Forms;

    public partial class MORSelectorForm
    {
        /// <summary>The transform of the selected orders' record set into the rows of the order grid's data table.</summary>
        internal static readonly string xslFilePath = AbstractFormInitializer.FullPath("UI/Forms/Custom/MOR Selector/MORSelector.xsl");
    }
}
