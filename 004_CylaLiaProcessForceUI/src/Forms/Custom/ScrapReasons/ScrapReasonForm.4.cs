/*
 * Configures the scrap reason code form, with LoadForm naming its form type ID, XML layout,
 * DORBEFEN_SCReason object and licence types; initialization only makes the form visible.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.Full, RequiredLicenceType.Basic)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }


    }
}
