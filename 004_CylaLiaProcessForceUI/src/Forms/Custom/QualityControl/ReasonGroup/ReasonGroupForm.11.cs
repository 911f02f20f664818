/*
 * Prepares the reason group form after its XML layout is loaded. InitializeForm suspends
 * redrawing, and a finally block then shows the form and resumes redrawing, even when freezing
 * throws. Such an error is displayed on the status bar and registered with the exception handler
 * rather than propagated.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_ReasonGrp from its XML layout under the DORBEFEN_45 key; both the
    /// ProcessForce and Base licence types are passed.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    [Log("%Project", IncludeNamespace = false)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application) : base(application)
        {
        }

        [LogTime]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Any further setup belongs after this call and before the catch, so that it runs
                // while redraws are suspended.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls Enums

        // Empty, because InitializeForm refers to no controls by ID.
        internal class Controls
        {
        }

        #endregion Controls Enums
    }
}
