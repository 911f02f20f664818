/*
 * Registers the reason form through a LoadForm attribute and prepares it for display.
 * InitializeForm freezes the form, and if that throws, it shows a localized error key with the
 * exception message and registers the error. The finally block then makes the form visible and
 * unfreezes it. The nested Controls, DataSources/UserDataSources and ChooseFromLists classes are
 * empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// This has the same attribute shape as the other quality control forms, with its own
    /// identifier, XML path and one-element string array.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonForm : AbstractFormInitializer
    {

        public ReasonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The status bar message uses a resource key shared by the other form initializers
                // in this set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Both steps run whether or not the try block failed.
                form.Visible = true;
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

        internal class ChooseFromLists
        {
        }
    }
}
