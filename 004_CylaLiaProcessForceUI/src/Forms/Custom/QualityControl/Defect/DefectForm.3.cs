/*
 * Prepares a form when it opens: InitializeForm freezes the form, then its finally block makes it
 * visible and unfreezes it, so the form ends up shown whether the try block succeeds or throws. A
 * failure is reported to the user on the status bar and logged through the shared exception
 * handler.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.QualityControl.Defect;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Registers form type "DORBEFEN_Defect" with its XML layout and menu "DORBEFEN_42"; the two licence
    /// arguments set which licence types may open it.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.Both, RequiredLicenceType.Standard)]
    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // Returning from the try still runs the finally block, so the form is shown and
                // unfrozen on this path as well.
                return;
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, showUserMessage: true, exc: exc);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        // Controls, DataSources and ChooseFromLists declare no members, so this class refers to no
        // form items, data sources or choose-from-lists.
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
