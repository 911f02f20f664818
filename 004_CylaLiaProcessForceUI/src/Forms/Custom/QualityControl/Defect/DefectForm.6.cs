/*
 * Registers the Defect form through the LoadForm attribute and prepares it when it opens.
 * InitializeForm freezes the form, reports any exception, and then shows and unfreezes it in a
 * finally block. The nested Controls, DataSources and ChooseFromLists classes declare no members.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;
    using Core.Exceptions;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute binds the form type id to its XML layout file and lists QualityControl and
    /// Standard as the required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application)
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
                // The exception is reported on the status bar and to the exception handler but not
                // rethrown, so opening the form carries on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not freezing threw, so the form is made visible and unfrozen on
                // both the success path and the error path.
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
