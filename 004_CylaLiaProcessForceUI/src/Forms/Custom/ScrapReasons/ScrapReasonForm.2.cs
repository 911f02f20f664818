/*
 * Shows the scrap reason form: the constructor only hands the application to the base initializer,
 * and InitializeForm makes the form visible without changing anything else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    /// <summary>
    /// The attribute pairs this initializer with the XML layout path, string array and licence
    /// types it lists.
    /// </summary>
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[] { "DORBEFEN_SCReason" }, RequiredLicenceType.PPE, RequiredLicenceType.StandardForms)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Visible = true;
        }
    }
}
