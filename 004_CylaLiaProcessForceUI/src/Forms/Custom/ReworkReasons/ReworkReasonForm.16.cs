/*
 * Shows the rework reason form, whose layout and data source the LoadForm attribute names;
 * InitializeForm changes no items before making it visible.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[] { "DORBEFEN_RWReason" }, RequiredLicenceType.FactoryManager, RequiredLicenceType.Core)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
