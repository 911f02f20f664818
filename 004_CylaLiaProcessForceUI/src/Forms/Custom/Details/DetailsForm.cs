/*
 * Registers the "DORBEFEN_Details" form, loaded from its XML definition under the Dashboard
 * licence. InitializeForm does nothing, so the form opens exactly as its XML defines it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Details
{
    [LoadForm("DORBEFEN_Details", "UI/Forms/Custom/Details/DORBEFEN_DetailsForm.xml", new[] { "DORBEFEN_Details" }, RequiredLicenceType.Dashboard)]
    class DetailsForm : AbstractFormInitializer
    {
        public DetailsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            //empty as on this time
        }

    }

}
