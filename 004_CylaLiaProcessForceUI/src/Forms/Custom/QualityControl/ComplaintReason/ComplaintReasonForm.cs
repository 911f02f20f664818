/*
 * Opens the complaint reason form in the same way as the complaint group form. InitializeForm
 * freezes the form, and any error is shown in the status bar and registered. The finally block
 * always makes the form visible and unfreezes it. The LoadForm attribute binds the class to its
 * form type, XML layout, the DORBEFEN_CRS object and two licence types. The nested Controls,
 * DataSources and ChooseFromLists classes contain no members here.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.ProcessForce.API.Licences.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason
{
    [LoadForm("DORBEFEN_ComplaintRsn", "UI/Forms/Custom/QualityControl/ComplaintReason/DORBEFEN_ComplaintReasonForm.xml", new[] { "DORBEFEN_CRS" }, RequiredLicenceType.DefectControl, RequiredLicenceType.QualityManagement)]
    internal class ComplaintReasonForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ComplaintReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception _Ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", _Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(_Ex.Message, true, _Ex);
            }
            finally
            {
                // Shown and unfrozen in finally, so even after an error the form appears and
                // accepts input.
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
