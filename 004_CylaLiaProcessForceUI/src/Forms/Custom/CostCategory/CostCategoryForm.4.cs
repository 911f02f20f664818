/*
 * Ties an XML form layout and two identifiers to a ProcessForce-only licence requirement through
 * the LoadForm attribute, and adds no setup of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using RequiredLicenceType = CylaLia.Core.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostCategory
{
    [LoadForm("UI/Forms/Custom/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] { "DORBEFEN_70", "57" }, RequiredLicenceType.ProcessForceOnly)]
    class CostCategoryForm : AbstractFormInitializer
    {
        public CostCategoryForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Left empty, so this class adds nothing to the form's setup beyond what the base
        // initializer does.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
