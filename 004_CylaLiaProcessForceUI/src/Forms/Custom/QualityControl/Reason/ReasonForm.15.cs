/*
 * Defines the loader entry and start-up routine for the Reason form. The attribute ties the form
 * ID to its XML layout file, and InitializeForm runs one guarded freeze step. The finally block
 * always ends with the form visible and unfrozen, whether or not that step threw. Errors are shown
 * on the status bar and registered, never rethrown.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    /// <summary>
    /// Registered as DORBEFEN_Reason; it opens only when both the QualityControl and ProcessForce
    /// licence types allow it, with one menu ID in the array.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", @"UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    class ReasonForm : AbstractFormInitializer
    {
        // Only passes the application object to the base initializer.
        public ReasonForm(Application application)
            : base(application)
        {
        }

        // Called with a form already built from the XML layout; it only freezes the form, shows it
        // and unfreezes it.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The message key is the same one the other QualityControl forms use, and the
                // exception text is passed along with it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting Visible and calling Freeze(false) in finally means the user sees the
                // form even after an exception.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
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
