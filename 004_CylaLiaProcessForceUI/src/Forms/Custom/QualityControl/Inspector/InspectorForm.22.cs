/*
 * Prepares the DORBEFEN_Inspector screen after its layout is loaded. InitializeForm freezes the
 * form and reports any failure both on the status bar and to the shared error handler. It then
 * always shows and unfreezes the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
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
    /// Binds form type DORBEFEN_Inspector to its stored layout and requires a standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" } , RequiredLicenceType.Standard, RequiredLicenceType.Unknown)]
    class InspectorForm : AbstractFormInitializer
    {
        
        public InspectorForm(SAPbouiCOM.Application application) : base(application) { }
        
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Only this call is guarded, so the catch sees only a failure to freeze; the error
                // is reported and swallowed, and the caller carries on normally.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally block runs even after an error, so the screen still opens; showing
                // the form while it is still frozen makes it repaint once, when Freeze(false)
                // runs.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
        // These nested classes are empty, matching InitializeForm, which reads no controls, data
        // sources or choose-from-lists.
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
