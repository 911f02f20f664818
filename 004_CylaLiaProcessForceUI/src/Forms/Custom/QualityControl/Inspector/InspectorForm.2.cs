/*
 * Defines the Inspector form. The LoadForm attribute binds the class to a form type and its XML
 * layout. InitializeForm freezes the form and then, in a finally block, always shows and unfreezes
 * it, sending any error to the status bar and the exception handler.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Declares a form type string, an XML layout path, a one-element string array and two required
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[]
    {
        "DORBEFEN_46"
    }, RequiredLicenceType.RGPLicence, RequiredLicenceType.ProcessForceLicence)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application) : base(application)
        {
        }

        [PFLog(LogEverything = true)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    error.Message
                });
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // Because this runs in finally, the form is shown and unfrozen even when
                // Freeze(true) threw.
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
