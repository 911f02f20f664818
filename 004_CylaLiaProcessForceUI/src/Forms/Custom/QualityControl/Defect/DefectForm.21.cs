/*
 * Ties a form's XML layout to an initializer that freezes the form, reports any failure to the
 * status bar and error handler, and then shows and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    /// <summary>
    /// The attribute carries the form identifier, the layout resource path, one further identifier
    /// and the Base and Full licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.Base, RequiredLicenceType.Full)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only Freeze(true) is inside the try, so a failure there is shown and registered, and
            // the finally block still displays and unfreezes the form.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
