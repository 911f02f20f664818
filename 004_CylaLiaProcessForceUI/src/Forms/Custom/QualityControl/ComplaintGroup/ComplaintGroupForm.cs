/*
 * Opens the complaint group form. InitializeForm only freezes the form. Any error is shown in the
 * status bar and registered. The finally block always makes the form visible and unfreezes it, so
 * the form still appears when initialization fails. The LoadForm attribute ties the class to its
 * form type, XML layout, object code and two licence types.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.ProcessForce.API.Licences.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintGroup
{
    [LoadForm("DORBEFEN_ComplaintGrp", "UI/Forms/Custom/QualityControl/ComplaintGroup/DORBEFEN_ComplaintGroupForm.xml", new[] { "DORBEFEN_CGR" }, RequiredLicenceType.DefectControl, RequiredLicenceType.QualityManagement)]
    internal class ComplaintGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ComplaintGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception _ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", _ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(_ex.Message, true, _ex);
            }
            finally
            {
                // Shown and unfrozen in finally so a failed initialization does not leave the form
                // hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
