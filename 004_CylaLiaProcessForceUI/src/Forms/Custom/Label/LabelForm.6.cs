using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Registers the label form under its type id and XML layout, tied to menu DORBEFEN_61; the
    /// licence list carries a raw cast value 1024 beside the monitor type.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml"
         , new[] { "DORBEFEN_61" }
         , (RequiredLicenceType)1024
         , RequiredLicenceType.LicenseTypeMonitor
         )]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class Controls
        {
        }

        [Log(AttributeTargetElements = MulticastTargets.Method, AttributeInclude = true)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                // Setup errors become a status bar message instead of escaping to the caller.
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
            }
            finally
            {
                // Unfreezing sits in finally so the form redraws even when setup throws after
                // freezing.
                form.Freeze(false);
            }
        }
    }
}
