/*
 * Initializes the Defect Group form, whose XML layout and Enterprise or CloudEnterprise licence
 * requirement come from the class attribute. Setup freezes the form, reports any exception through
 * the status bar and the error handler, and in every case makes the form visible and unfreezes it.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Settings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Processforce Defect Group Form.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" },RequiredLicenceType.Enterprise,RequiredLicenceType.CloudEnterprise)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application) { }

        /// <summary>
        /// Inits Processforce Defect Group form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraw while the form is set up; it is paired with the
                // unfreeze in the finally block.
                form.Freeze(true);
               
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            finally
            {
                // Runs on both success and failure.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
