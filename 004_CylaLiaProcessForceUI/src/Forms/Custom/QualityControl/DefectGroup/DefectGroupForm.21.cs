/*
 * Declares the Defect Group form for the form loader, with its form type id, XML layout path, one
 * further id and the two licence types it needs. InitializeForm freezes the form and then shows
 * it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.ProcessForce.Tools.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" },
              RequiredLicenceType.License_PPR_AgilePro, RequiredLicenceType.License_QC)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(global::SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs in the finally block, so the form is displayed and redraw resumes even
                // when freezing throws. Without it, a failed freeze could leave the form hidden or
                // frozen.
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
