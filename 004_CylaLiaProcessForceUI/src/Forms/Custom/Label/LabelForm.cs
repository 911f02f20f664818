/*
 * Initializes the label form by freezing it and then unfreezing it. No other setup runs. Errors
 * are shown on the status bar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Unlike the item forms, this one requires the ProcessForce licence, not
    /// ProcessForceProductionPlanning.
    /// </summary>
    [LoadForm("DORBEFEN_Label", @"UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", "DORBEFEN_61", RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceCostAccounting)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze and unfreeze come in a pair. The finally block unfreezes the form even if
                // the call to freeze throws.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // Uses the shared ProcessForce init-error key, not a form-specific one.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
