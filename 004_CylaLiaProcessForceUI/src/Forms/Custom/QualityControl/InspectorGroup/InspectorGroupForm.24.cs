/*
 * Opens the DORBEFEN_InspectorGrp screen in the same way as the other quality-control forms. The
 * form is frozen during setup, and any error is reported without being rethrown. It is always made
 * visible and unfrozen at the end.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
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
    /// Binds form type DORBEFEN_InspectorGrp to its stored layout; only opens under a standard
    /// licence.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" } , RequiredLicenceType.Standard, RequiredLicenceType.Unknown)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        
        // The form keeps no state of its own; the application handle goes straight to the base
        // initializer.
        public InspectorGroupForm(SAPbouiCOM.Application application) : base(application) { }
        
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
                // Without this finally block, a failed freeze would leave the form hidden;
                // visibility is set before the unfreeze so the screen is redrawn in its final
                // state.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
        internal class Controls
        {

        }
    }
}
