/*
 * Links the inspector group form's XML layout to an initializer that freezes the form and then, in
 * every case, shows and unfreezes it.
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
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Declares the layout file, one identifier string and the ProductionOrder licence requirement.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml",
        new[] { "DORBEFEN_47" }, RequiredLicenceType.ProductionOrder)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {
        }

        #region Main Menu

        internal class Controls
        {
        }

        #endregion

        #region Public Method
        // Freeze(true) is the only call inside the try, so that is the only failure the catch can
        // see.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failure is reported on the status bar with the form-init key and logged with
                // the exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Reached whether or not the freeze threw, leaving the form shown and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion Public Method
    }
}
