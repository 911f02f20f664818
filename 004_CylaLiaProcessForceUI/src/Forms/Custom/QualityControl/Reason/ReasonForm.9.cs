/*
 * Declares the initializer for the reason form that the LoadForm attribute points at, and keeps
 * the missing XML documentation warning off until the restore at the end. InitializeForm freezes
 * the form, sends any failure of that call to the status bar and the error handler, and then makes
 * the form visible and unfreezes it.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;

    /// <summary>
    /// Opens from the layout file under form type DORBEFEN_Reason; a ProcessForce or Trial licence
    /// allows it, and DORBEFEN_44 is passed as the attribute's string list.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Trial)]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(SAPbouiCOM.Application application) : base(application)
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
                // The message key is shown with the exception text as its one argument, so the
                // user sees the cause before the error is registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This sits in finally so that the form is shown and unfrozen after a success and
                // after a caught failure alike.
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
#pragma warning restore 1591
