/*
 * Initializes the DORBEFEN_ReasonGrp screen by freezing it, reporting and swallowing any
 * exception, and finally showing and unfreezing it. The sequence is the same as on the sibling
 * reason and inspector forms.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    using System;
    using SAPIF = SAPbouiCOM.Framework;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.Database;
    using CylaLia.ProcessForce.ModelPlanning.API;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Binds form type DORBEFEN_ReasonGrp to its stored layout; a standard licence is needed to open
    /// it.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" } , RequiredLicenceType.Standard, RequiredLicenceType.Unknown)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application) { }
        
        // A failure here does not stop the form from opening, because the catch does not rethrow
        // it.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visibility is set while the form is still frozen, and the unfreeze comes last,
                // so the screen repaints once, even after an error.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
        internal class Controls
        {

        }
    }
}
