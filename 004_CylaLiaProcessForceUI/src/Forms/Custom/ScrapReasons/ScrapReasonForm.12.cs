/*
 * Registers the scrap reason code form, loaded from its XML layout under the manufacturing and
 * runtime licence types. Initialization does nothing but make the form visible, because layout and
 * data bindings come from that XML.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Menus;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", @"UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[] { "DORBEFEN_SCReason" }, RequiredLicenceType.PF_MANUFACTURING, RequiredLicenceType.PF_RUNTIME)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        { }

        [Log]
        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
