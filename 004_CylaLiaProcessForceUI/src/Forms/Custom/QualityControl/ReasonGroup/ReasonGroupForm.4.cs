/*
 * Sets up the reason group form. The LoadForm attribute binds the DORBEFEN_ReasonGrp type to its
 * layout file and licences. InitializeForm freezes each new form, reports any failure, and then
 * shows and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Binds this initializer to the DORBEFEN_ReasonGrp form type and its layout file; QualityControl
    /// and Standard licences are both listed.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application) : base(application)
        {
        }

        // The try holds only Freeze(true). The finally block lifts the freeze and sets Visible
        // even when freezing failed, so the form is never left hidden and frozen.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The message goes to the status bar first and then into the error log with the
                // exception attached; the exception is not passed on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
