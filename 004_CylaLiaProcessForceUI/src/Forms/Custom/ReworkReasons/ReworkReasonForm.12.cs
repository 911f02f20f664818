/*
 * Registers the rework reason code form, loaded from its XML layout under two licence types, and
 * only makes it visible when it is initialized.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Extensions;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", @"UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[] { "DORBEFEN_RWReason" }, RequiredLicenceType.PF_MANUFACTURING, RequiredLicenceType.PF_RUNTIME)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        { }

        [Log]
        public override void InitializeForm(Form form)
        {
            // Layout and bindings come from the XML named in the attribute, so showing the form is
            // the only setup done here.
            form.Visible = true;
        }
    }
}
