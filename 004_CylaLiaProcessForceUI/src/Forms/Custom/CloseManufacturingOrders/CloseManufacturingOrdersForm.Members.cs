using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrders
{
    public partial class CloseManufacturingOrdersForm
    {
        /// <summary>The transform of the selected orders' record set into the rows of the order grid's data table.</summary>
        private static readonly string xslFilePath = AbstractFormInitializer.FullPath("UI/Forms/Custom/MOR Selector/MORSelector.xsl");
    }
}
