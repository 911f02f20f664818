/*
 * Hooks the Reason Group form into the loader through its LoadForm attribute, naming its form ID,
 * XML layout, one ID and the two licence types it needs. On initialization the form is frozen, and
 * any error is reported and logged. The form is then shown and unfrozen in every case.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_ReasonGrp", @"UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // If the freeze throws, the user gets a status-bar error and the exception handler
                // records it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this sits in finally, a failed freeze still leaves the form visible and
                // redrawing.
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
