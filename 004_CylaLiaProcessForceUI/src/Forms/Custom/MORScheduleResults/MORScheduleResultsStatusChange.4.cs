/*
 * Registers the status change form under its code constant and loads its layout from the XML file
 * for Simple or Professional licences.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(Code, @"UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResultsStatusChange.xml", new[] { Code, },
        RequiredLicenceType.Simple, RequiredLicenceType.Professional
    )]
    public class MORScheduleResultsStatusChange : AbstractFormInitializer
    {
        public const string Code = "DORBEFEN_SchBoaStaCha";

        public MORScheduleResultsStatusChange(Application application) : base(application)
        { }

        // Does no setup, and unlike AddRowsForm nothing here sets Visible or unfreezes the form.
        public override void InitializeForm(Form form)
        {
        }
    }
}
