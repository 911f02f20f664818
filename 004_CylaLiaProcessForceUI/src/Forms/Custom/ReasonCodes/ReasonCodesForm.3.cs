/*
 * Declares a form initializer whose LoadForm attribute gives a form identifier, an XML layout
 * path, a one-element string array and Extended and Any licence values.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    [LoadForm("DORBEFEN_ReasonCodes", @"UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new[] { "DORBEFEN_79" }, RequiredLicenceType.Extended, RequiredLicenceType.Any)]
    class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }

        // This override is empty, so the form gets no setup here.
        public override void InitializeForm(Form form)
        {
        }
    }
}
