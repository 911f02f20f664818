using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.DI.Database.Enums.RequiredLicenceType;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Registers the reason group screen as "DORBEFEN_ReasonGrp", loaded from the XML layout and
    /// opened from menu entry "DORBEFEN_45". It needs a Manufacturing or a Free licence.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", @"UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Free)]
    class ReasonGroupForm:AbstractFormInitializer
    {
        public ReasonGroupForm(Application application):base(application){ }
        
        #region Form initialization
        /// <summary>
        /// Function that is activated while initializing the form
        /// </summary>    
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraws while the form is being initialised.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Errors are reported to the user and logged rather than rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Always shows and unfreezes the form, even if initialisation threw.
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
