/*
 * Sets up the DORBEFEN_Reason screen once its layout exists. InitializeForm wraps a single freeze
 * call in error handling that shows a status-bar message and registers the exception. It does not
 * propagate the error, and it always finishes by showing and unfreezing the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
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
    /// Binds form type DORBEFEN_Reason to its stored layout and requires a standard licence before the
    /// screen opens.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" } , RequiredLicenceType.Standard, RequiredLicenceType.Unknown)]
    class ReasonForm : AbstractFormInitializer
    {
        
        public ReasonForm(SAPbouiCOM.Application application) : base(application) { }
        
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // This is the only step in the try block, so the catch handles a freeze failure
                // alone.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The same message key is used for every form in this group, with the exception
                // text passed alongside it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs whether or not the freeze succeeded; unfreezing comes last so the
                // now-visible form is painted once.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
        // These nested classes hold no members, because InitializeForm touches no controls, data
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
