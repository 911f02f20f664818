/*
 * Freezes, shows and unfreezes the defect-group form when it opens, and reports a freeze failure
 * through the status bar and the error handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Binds "DORBEFEN_DefectGrp" to its layout and menu "DORBEFEN_43", with the same licence rule as the
    /// other quality-control forms.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.StandardOrAdvanced, RequiredLicenceType.Advanced)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application)
            : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Only Freeze(true) can reach this catch, so any error reported here comes from
            // freezing the form.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility and unfreezing sit in finally, so the form still appears if freezing
                // threw. Freeze(false) is called in that case as well.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        #region Nested Types

        // Its only member is an empty constructor.
        internal class Controls
        {
            #region Public Constructors

            public Controls()
            {
            }

            #endregion Public Constructors
        }

        #endregion Nested Types
    }
}
