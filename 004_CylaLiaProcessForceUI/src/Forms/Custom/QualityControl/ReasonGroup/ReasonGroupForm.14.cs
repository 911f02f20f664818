/*
 * Prepares the form that the LoadForm attribute binds to its id, XML layout, id list and licence
 * types. InitializeForm freezes the form and catches and reports any exception without rethrowing.
 * In its finally block it sets the form visible and unfreezes it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.PF_QC, RequiredLicenceType.Any)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Showing the form comes before unfreezing, and both steps run even after a caught
                // exception.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {
            public Controls() { }
        }
    }
}
