/*
 * Declares through the LoadForm attribute the form type ID, XML layout, DORBEFEN_RWReason object
 * and two licence types for the rework reason form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.Full, RequiredLicenceType.Basic)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }


        

        public override void InitializeForm(Form form)
        {
            // Showing the form is the only setup: no items or data sources are changed here.
            form.Visible = true;
        }
    }
}
