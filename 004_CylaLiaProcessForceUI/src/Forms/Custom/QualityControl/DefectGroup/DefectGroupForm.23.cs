/*
 * Sets up the Defect Group form, which LoadForm binds to its layout XML, one entry identifier and
 * the ProcessForce and QualityControl licences. It uses the same freeze, report, then
 * show-and-unfreeze steps as the Defect form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.PropertiesForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, CylaLia.Core.License.RequiredLicenceType.ProcessForce, CylaLia.Core.License.RequiredLicenceType.QualityControl)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            try
            {
                // If freezing throws, the catch reports it, and the finally block still makes the
                // form visible and unfrozen, so this method does not leave it hidden or frozen.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Visible = true; form.Freeze(false); }
        }

        internal class Controls
        {
            public Controls() { }
        }       
    }
}
