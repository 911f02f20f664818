/*
 * Binds the NCMR reason form's XML layout to an initializer that does nothing but freeze the form
 * and then, in all cases, show it and release the freeze.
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
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Here the layout path, one identifier string and the ProductionOrder licence requirement are
    /// declared for this form.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
        new[] { "DORBEFEN_5" }, RequiredLicenceType.ProductionOrder)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        #region Main Menu

        #region UI Controls Parameters:

        internal class Controls
        {}
        internal partial class DataSources
        { }
        internal class ChooseFromLists
        { }
        internal partial class DataSources
        {
            internal class UserDataSources
            { }
        }

        #endregion UI Controls Parameters

        #endregion

        #region Methods

        // Only Freeze(true) is inside the try, so the catch deals with nothing but a failure of
        // that call.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Such a failure appears on the status bar under the form-init message key and is
                // registered with the exception for logging.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Executed after success or failure of the freeze, so the form is always left
                // visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Methods
    }
}
