/*
 * Prepares the inspector group form once its XML layout is loaded. InitializeForm suspends
 * redrawing, then in every outcome shows the form and resumes redrawing. An error while freezing
 * goes to the status bar and to the exception handler instead of reaching the caller.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_InspectorGrp from its XML layout under the DORBEFEN_47 key; both the
    /// ProcessForce and Base licence types are passed.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    [Log("%Project", IncludeNamespace = false)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {
        }

        [LogTime]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The same message key is used by the other forms here, and the exception text is
                // passed along with it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Executes even if freezing failed, so the form is always displayed and left
                // unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls Enums

        internal class Controls
        {
        }

        #endregion Controls Enums
    }
}
