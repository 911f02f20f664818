/*
 * Declares the rework reason form; its LoadForm attribute gives a form ID, an XML layout path, one
 * further name and two licence types, and initialization only makes the form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IDataSource = CylaLia.Core.UI.DataSources;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", @"UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml",
        new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Any exception raised while showing the form propagates unchanged to the caller.
                form.Visible = true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


    }


}
