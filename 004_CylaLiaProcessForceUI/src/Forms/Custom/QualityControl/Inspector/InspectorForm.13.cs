/*
 * Sets up the inspector screen when it opens: InitializeForm freezes the form, then always shows
 * and unfreezes it. If freezing fails, the error goes to the status bar and the error handler, and
 * the form is still shown.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.DI.Database.Enums.RequiredLicenceType;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    [LoadForm("DORBEFEN_Inspector", @"UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Free)]
    class InspectorForm:AbstractFormInitializer
    {
        #region Constructor
        // Registration itself is done by the LoadForm attribute: form type "DORBEFEN_Inspector", menu
        // entry "DORBEFEN_46", and a Manufacturing or a Free licence.
        public InspectorForm(Application application):base(application){ }
        #endregion

        #region Form initialization
        /// <summary>
        /// Function that is activated while initializing the form
        /// </summary>    
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The message key is paired with the exception text so the user sees why
                // initialization failed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs whether or not Freeze threw, so the form is always made
                // visible and left unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion
        // These nested classes are empty, so this form binds no named controls, user data sources
        // or choose-from lists here.
        internal class Controls
        {
        }
        internal class DataSources
        {
            internal class UserDataSources { }
        }
        internal class ChooseFromLists
        {
        }
    }
}
