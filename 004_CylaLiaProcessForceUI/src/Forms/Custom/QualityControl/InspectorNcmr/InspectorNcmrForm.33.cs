/*
 * Connects the NCMR inspector form's XML layout with an initializer whose single task is to freeze
 * the form and then always display it and release the freeze.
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
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// The attribute gives the layout path, one identifier string and the ProductionOrder licence
    /// requirement for this form.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",
        new[] { "DORBEFEN_4" }, RequiredLicenceType.ProductionOrder)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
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

        // Nothing but the Freeze call is inside the try, so the catch reacts only to that call
        // failing.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The failure is shown to the user on the status bar under the form-init message
                // key and registered with the exception for logging.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after a successful or failed freeze alike, so the form always ends visible
                // and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Methods
    }
}
