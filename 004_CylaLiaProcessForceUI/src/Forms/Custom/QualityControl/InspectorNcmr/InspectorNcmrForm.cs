/*
 * Supplies the start-up routine for the form type given in the attribute. The constructor passes
 * the UI application to AbstractFormInitializer and keeps no state of its own. InitializeForm
 * freezes the form, reports any exception on the status bar and through ExceptionHandler instead
 * of propagating it, and then shows and unfreezes the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Ties form type "DORBEFEN_InsNcmr" to its XML layout and menu entry "DORBEFEN_4", listing Add and
    /// Update licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", @"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.Add, RequiredLicenceType.Update)]

    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The error is shown with the exception message as its sole argument. Because it
                // is swallowed here, InitializeForm returns normally even on failure.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This step is placed in finally, so a form whose Freeze(true) failed is still
                // displayed, and every freeze gets a matching Freeze(false).
                form.Visible = true;
                form.Freeze(false);
            }

        }

        // The nested Controls, DataSources, UserDataSources and ChooseFromLists classes contain
        // only parameterless constructors and no members.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

    }
}
