/*
 * Registers the reason codes form with its XML layout and one identifier, adding no licence types
 * and leaving InitializeForm with an empty body.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    [LoadForm("UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new[] { "DORBEFEN_79" })]
    internal class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
