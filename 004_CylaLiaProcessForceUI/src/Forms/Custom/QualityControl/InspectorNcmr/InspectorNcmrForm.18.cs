/*
 * Initializes the InspectorNcmr form; the class attribute supplies its form type, its XML layout
 * and the Enterprise or CloudEnterprise licence it needs. InitializeForm is called with the
 * created form and keeps redraw frozen during setup. It then always shows and unfreezes the form,
 * and routes any exception to the user and the shared error handler instead of the caller.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Settings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Processforce InspectorNcmr Form.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", @"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" },RequiredLicenceType.Enterprise,RequiredLicenceType.CloudEnterprise)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application) { }

        /// <summary>
        /// Inits Processforce InspectorNcmr form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) here is balanced by Freeze(false) in finally, so an exception
                // cannot leave the form frozen.
                form.Freeze(true);
               
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            finally
            {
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
