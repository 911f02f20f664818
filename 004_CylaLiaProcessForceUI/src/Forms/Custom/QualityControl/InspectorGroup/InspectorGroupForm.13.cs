using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.DI.Database.Enums.RequiredLicenceType;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Registers the inspector group screen as "DORBEFEN_InspectorGrp", loaded from the XML layout and
    /// opened from menu entry "DORBEFEN_47". It needs a Manufacturing or a Free licence.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", @"UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Free)]
    class InspectorGroupForm:AbstractFormInitializer
    {
        public InspectorGroupForm(Application application):base(application){ }
        
        #region Form initialization
        /// <summary>
        /// Function that is activated while initializing the form
        /// </summary>    
        public override void InitializeForm(Form form)
        {
            try
            {
                // The form is frozen so that set-up changes are not redrawn.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Errors are shown to the user and logged, not propagated.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs in every case, so the form ends up visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion
        internal class Controls
        {
        }
    }
}
