/*
 * Initializes the inspector NCMR form, which the class attribute ties to an XML layout and a
 * licence requirement. The form is frozen during setup. Any exception is shown as a localized
 * status bar error and passed to the error handler, and the finally block always shows and
 * unfreezes the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Limited)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Only the freeze call sits in the try block, so the catch handles an exception
                // from that call.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The first argument is a message key, and the exception text is passed along with
                // it for display.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
