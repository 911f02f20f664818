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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.ProductionObligations, RequiredLicenceType.SemiProducts)]
    public class ReworkReasonForm : AbstractFormInitializer
    {

        public ReworkReasonForm(Application application) : base(application)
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
