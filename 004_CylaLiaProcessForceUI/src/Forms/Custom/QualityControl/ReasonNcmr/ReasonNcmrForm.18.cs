/*
 * Initializes the ReasonNcmr form declared by the class attribute, which names its XML layout and
 * restricts it to Enterprise and CloudEnterprise licences.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Settings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Processforce ReasonNcmr Form.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", @"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" },RequiredLicenceType.Enterprise,RequiredLicenceType.CloudEnterprise)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        // Only forwards the application to the base class.
        public ReasonNcmrForm(Application application) : base(application) { }

        /// <summary>
        /// Inits Processforce ReasonNcmr form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
               
            }
            catch (Exception e)
            {
                // Shows the generic form-init error key with the exception message, then registers
                // the same exception with the shared handler; nothing is rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            finally
            {
                // Both steps run whether setup succeeded or failed, so the user still gets a
                // visible, responsive form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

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
