/*
 * Registers the test property group form with LoadForm and overrides InitializeForm. It freezes
 * the form, reports any failure through StatusBarTools and ExceptionHandler, and always finishes
 * by making the form visible and unfrozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.Core.Product.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    [LoadForm("UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.Base, RequiredLicenceType.ProductionP3)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                // The true flag and the exception object are passed on unchanged, and e.Message is
                // reused for both reports.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                // Freeze(false) is the final step, after Visible has been set.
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
