/*
 * The LoadForm attribute pairs a form type id with an XML layout, one object id and two licence
 * types; initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using CylaLia.ProcessForce.UI.Extensions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.ProductionObligations, RequiredLicenceType.SemiProducts)]
    public class ScrapReasonForm : AbstractFormInitializer
    {

        public ScrapReasonForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            
            {
                // Any control setup added later should come before this line, so the form is not
                // shown before it is prepared.
                form.Visible = true;
            } 
        }
    }
}
