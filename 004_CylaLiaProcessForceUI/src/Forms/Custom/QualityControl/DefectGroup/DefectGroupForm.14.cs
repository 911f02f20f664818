/*
 * Prepares the Defect Group form from its XML layout under the Base and User licence types.
 * InitializeForm only freezes, shows and unfreezes the form, and Controls is an empty holder.
 */
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.UI.Forms.RequiredLicenceType;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.Base , RequiredLicenceType.User)]
	internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Suspends redraw of the form during setup.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // Errors are shown to the user and registered, and they go no further.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc);
            }
            finally
            {
                // Visibility and unfreezing happen in finally, so an exception during the freeze
                // still leaves the form shown and active.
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
