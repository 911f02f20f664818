/*
 * Provides start-up for the DORBEFEN_InsNcmr form: the base receives the application, and
 * InitializeForm freezes the form, shows and registers any exception, then always makes it visible
 * and unfrozen.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Binds form type DORBEFEN_InsNcmr to its layout file and requires both the quality-control and
    /// base licences.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    [Log]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // This suspends redraw, and as the sole statement in the try it is the only source
                // of exceptions the catch sees.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // This uses the same localized key as the other quality-control forms, with the
                // exception message as its one argument, and RegisterError then records the
                // exception itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezing pairs with Freeze(true) above and happens even if that call threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // These nested classes group names by kind and declare no members here.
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
