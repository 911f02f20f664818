namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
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
    /// Loads the stored layout for form type DORBEFEN_TestPrpGrp and opens it only under a standard
    /// licence; the id list and second licence argument are passed through as given.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" } , RequiredLicenceType.Standard, RequiredLicenceType.Unknown)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        
        public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }
        
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze suspends redrawing while the form is set up, so the user never sees a
                // half-built screen.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally block runs even after a start-up error, so the form is always shown
                // and unfrozen rather than left hidden or stuck frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
        internal class Controls
        {

        }
    }
}
