/*
 * Sets up the reason NCMR form, which is loaded from the XML layout in the class attribute. The
 * override brackets its work with Freeze(true) and Freeze(false). A failure is reported on the
 * status bar and to the error handler, and the finally block still displays the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Limited)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Holds screen updates until the finally block releases them.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Gives the user a status bar message built from the shared form-init error key
                // and the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Both steps run on success or failure, so the form does not stay hidden or
                // frozen.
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
