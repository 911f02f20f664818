/*
 * Registers the Inspector Ncmr form through the LoadForm attribute and prepares it when it opens.
 * InitializeForm freezes the form, catches any exception and reports it both to the user and to
 * the exception handler, then shows and unfreezes the form in a finally block. Controls,
 * DataSources with its UserDataSources, and ChooseFromLists are nested here with no members.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;
    using Core.Exceptions;
    using SAPbouiCOM;

    /// <summary>
    /// Same licence pair as the other quality control forms: QualityControl and Standard.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application)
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
                // The exception is not rethrown after it is registered, so the finally block still
                // displays the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before Freeze(false) in the finally block, so both run even when
                // the try block threw.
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
