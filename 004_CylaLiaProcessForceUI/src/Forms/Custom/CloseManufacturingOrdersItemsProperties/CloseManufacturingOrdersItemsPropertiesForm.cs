using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersItemsProperties
{
    /// <summary>
    /// Registers form type DORBEFEN_MORCIP from the XML layout and requires both the production and
    /// basic licences before the form can load.
    /// </summary>
    [LoadForm("DORBEFEN_MORCIP", "UI/Forms/Custom/CloseManufacturingOrdersItemsProperties/CloseManufacturingOrdersItemsProperties.xml", new string[] { "itemProps_" }, RequiredLicenceType.ProductionModule, RequiredLicenceType.BasicModule)]
    public class CloseManufacturingOrdersItemsPropertiesForm : AbstractFormInitializer
    {
        public CloseManufacturingOrdersItemsPropertiesForm(Application application) : base(application)
        {
            
        }

        // The form needs no setup beyond what the XML layout defines, so this stays empty.
        public override void InitializeForm(Form form)
        {

        }
    }
}
