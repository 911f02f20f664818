using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_TestPrpGrp from the XML layout under the DORBEFEN_50 key; both the
    /// ProcessForce and Base licence types are passed, so this screen is tied to those licences.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[] { "DORBEFEN_50" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    [Log("%Project", IncludeNamespace = false)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application) : base(application)
        {
        }

        [LogTime]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze is paired with the unfreeze in finally, so the form is always released
                // even if setup fails.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Start-up failures go to the status bar and the error handler instead of
                // propagating, so the screen still opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before unfreezing, so the form repaints once when shown.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls Enums

        internal class Controls
        {
        }

        #endregion Controls Enums
    }
}
