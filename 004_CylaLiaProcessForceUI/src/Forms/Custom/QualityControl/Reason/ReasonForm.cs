/*
 * Prepares the reason form when it opens: InitializeForm freezes the form and then, in a finally
 * block, shows and unfreezes it, so an error does not leave it hidden.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    using System;

    /// <summary>
    /// The attribute pairs this initializer with the form ID, its XML layout path, one further ID
    /// and the quality-control and standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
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
            catch (Exception exc)
            {
                // Shows the error on the status bar under the form-init message key, with the
                // exception's message as its argument, then passes it to
                // ExceptionHandler.RegisterError; nothing is rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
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
