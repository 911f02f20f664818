/*
 * Ties the defect group form's XML layout to an initializer that only freezes the form, then
 * always shows it and lifts the freeze.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.Documents;
using CylaLia.Core.UI.ControlFactories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Arguments;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Layout path, one identifier string and the ProductionOrder licence requirement are declared
    /// here for this form.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
        new[] { "DORBEFEN_43" }, RequiredLicenceType.ProductionOrder)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        #region Main Menu

        #region UI Controls Parameters:

        internal class Controls
        { }
      
        #endregion UI Controls Parameters

        #endregion

        #region Methods

        // The try guards nothing but Freeze(true), so the catch handles only a failure of that
        // call.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);                
            }
            catch (Exception ex)
            {
                // The error goes both to the status bar, using the shared form-init message key,
                // and to the exception handler with the exception itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally makes the form visible and unfrozen even when freezing threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Methods
    }
}
