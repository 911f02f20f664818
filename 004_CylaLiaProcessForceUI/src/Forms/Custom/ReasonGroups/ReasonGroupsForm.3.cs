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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    [LoadForm("DORBEFEN_ReasonGroups", @"UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new[] { "DORBEFEN_80" }, RequiredLicenceType.Extended, RequiredLicenceType.Any)]
    class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }

        // This override is empty, so the form gets no setup here.
        public override void InitializeForm(Form form)
        {
        }
    }
}
