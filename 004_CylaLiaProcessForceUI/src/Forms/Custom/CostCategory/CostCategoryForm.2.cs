/*
 * Declares the cost category form through the LoadForm attribute, which names its XML layout, two
 * IDs and the ProcessForce licence needed for both core and UI.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostCategory
{
    [LoadForm("UI/Forms/Custom/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] { "DORBEFEN_70", "57" }, 
    Core = RequiredLicenceType.ProcessForce,
    UI = RequiredLicenceType.ProcessForce)]
    class CostCategoryForm : AbstractFormInitializer
    {
        public CostCategoryForm(Application application) : base(application) {}

        // Left empty, so the form gets no further setup after it is loaded.
        public override void InitializeForm(Form form)
        {
        }
    }
}
