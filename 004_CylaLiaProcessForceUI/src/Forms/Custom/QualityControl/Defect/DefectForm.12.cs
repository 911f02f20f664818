/*
 * Prepares the defect form when it opens. The attribute links the class to an XML layout file, and
 * the single override freezes the form, reports any exception to the status bar and the error
 * handler, and then shows the form and unfreezes it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Limited)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while it is set up; the finally block
                // below undoes it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after a caught exception, so a failed freeze still leaves the
                // form visible and redrawing.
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
