/*
 * Registers a form through the LoadForm attribute, which names its form type, XML layout, menu ids
 * and required Inventory and ProcessForce licences; its initializer adds no setup of its own
 * beyond the base constructor.
 */
using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostCategory
{
    [LoadForm("CT_PC_OCCT", "UI/Forms/Custom/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] { "DORBEFEN_70", "57" }, RequiredLicenceType.Inventory, RequiredLicenceType.ProcessForce)]
    internal class CostCategoryForm : AbstractFormInitializer
    {
        public CostCategoryForm(Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
