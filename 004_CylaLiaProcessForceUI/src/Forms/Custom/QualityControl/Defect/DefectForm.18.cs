/*
 * Sets up the SAP Business One form described by the XML layout named in the class attribute,
 * which also limits loading to Enterprise and CloudEnterprise licences. InitializeForm receives
 * the created form, freezes its redraw, and then shows and unfreezes it whatever happens.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Settings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Processforce Defect Form.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" },RequiredLicenceType.Enterprise,RequiredLicenceType.CloudEnterprise)]
    class DefectForm : AbstractFormInitializer
    {
        // Passes the UI application to the base initializer; the class keeps no state of its own.
        public DefectForm(Application application) : base(application) { }

        /// <summary>
        /// Inits Processforce Defect form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
               
            }
            catch (Exception e)
            {
                // Errors go to the status bar and the shared error handler instead of being
                // rethrown to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            finally
            {
                // The finally block means even a failed setup leaves the form visible and
                // redrawing.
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
