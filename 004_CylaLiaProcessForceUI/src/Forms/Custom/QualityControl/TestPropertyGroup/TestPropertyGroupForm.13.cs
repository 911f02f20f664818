using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.DI.Database.Enums.RequiredLicenceType;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Registers the test property group screen under form type "DORBEFEN_TestPrpGrp", loaded from the
    /// XML layout and opened from menu entry "DORBEFEN_50". It is available under a Manufacturing or a
    /// Free licence.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", @"UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Free)]
    class TestPropertyGroupForm:AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application):base(application){ }
        
        #region Form initialization
        /// <summary>
        /// Function that is activated while initializing the form
        /// </summary>    
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the client from redrawing the form while it is being set up.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even when set-up fails, so the user always gets a visible form that is
                // no longer frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion
        // Empty holder for this form's control IDs.
        internal class Controls
        {
        }
    }
}
