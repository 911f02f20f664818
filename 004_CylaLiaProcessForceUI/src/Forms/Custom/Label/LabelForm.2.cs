/*
 * Declares the label screen and wraps its setup in a freeze and unfreeze pair. Failures are shown
 * in the status bar under a general form error key. The nested Controls and DataSources classes
 * have no members, only default constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    using System;
    /// <summary>
    /// Loaded as form type DORBEFEN_Label from the given XML; the two licence values gate opening the
    /// screen.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] {
        "DORBEFEN_61"}, ((global::RequiredLicenceType)(1024)), ((global::RequiredLicenceType)(1)))]
    internal class LabelForm : global::CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        
        public LabelForm(global::SAPbouiCOM.Application application) : 
                base(application)
        {
        }
        
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // Nothing runs between this freeze and the return. The finally block unfreezes the
                // form on every exit path, including this early return.
                form.Freeze(true);
                return;
            }
            catch (Exception exception)
            {
                // Only Freeze can throw in the try block, so this line runs only in that case.
                // After the message, the finally block runs and control reaches the final return.
                global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
            }
            finally
            {
                // This call is paired with the freeze above, so the form is released after both a
                // normal return and a caught error.
                form.Freeze(false);
            }
            return;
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
    }
}
