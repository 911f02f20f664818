/*
 * Sets up the sampling-table screen. InitializeForm does no setup besides freezing the form; its
 * finally block then makes the form visible and unfreezes it, even if freezing failed.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.LicenseManagement;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.SamplingTable
{
    /// <summary>
    /// Registered as form type DORBEFEN_SamplingTbl over the DORBEFEN_OSTB object and gated by the
    /// quality-control licence; layout comes from the XML file alone.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_SamplingTbl", "UI/Forms/Custom/QualityControl/SamplingTable/DORBEFEN_SamplingTableForm.xml", new string[] { "DORBEFEN_OSTB" }, licType: RequiredLicenceType.QualityControl)]
    internal class SamplingTableForm : AbstractFormInitializer
    {
        // Only passes the running UI application to the base initializer.
        public SamplingTableForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // On failure, the localized DORBEFEN_ProcessForceForm_FormInitError text is shown
                // on the status bar with the exception message as its argument. The error is then
                // registered together with the exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and failure alike, so the form is never left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Empty holder with only a public constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
