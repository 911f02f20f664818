/*
 * Prepares the reason form after its XML layout is loaded. InitializeForm freezes the form and, in
 * a finally block, makes it visible and unfreezes it, so the form opens whether or not the freeze
 * succeeded. A failure is reported on the status bar and logged through the exception handler, not
 * rethrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Opens form type DORBEFEN_Reason from its XML layout under the DORBEFEN_44 key; both the
    /// ProcessForce and Base licence types are passed.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    [Log("%Project", IncludeNamespace = false)]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application) : base(application)
        {
        }

        // The PostSharp LogTime aspect logs the time taken by each call.
        [LogTime]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before Freeze(false), so the form is shown before redrawing
                // resumes. Both steps run even when an exception was caught above.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls Enums

        internal class Controls
        {
        }

        #endregion Controls Enums

        // Empty, like UserDataSources and ChooseFromLists, because InitializeForm reads no data
        // sources or choose-from lists.
        internal class DataSources
        {
            #region Udo DataSources Enums

            internal class UserDataSources
            {
            }

            #endregion Udo DataSources Enums
        }

        #region ChooseFromList Enums

        internal class ChooseFromLists
        {
        }

        #endregion ChooseFromList Enums
    }
}
