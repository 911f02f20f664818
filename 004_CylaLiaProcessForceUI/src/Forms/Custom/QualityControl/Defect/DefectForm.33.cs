/*
 * Pairs the defect form's XML layout with an initializer whose only work is to freeze the form and
 * then, whatever happens, show it and release the freeze.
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
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// The attribute carries the layout path, a single identifier string and the ProductionOrder
    /// licence requirement for this form.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
        new[] { "DORBEFEN_42" }, RequiredLicenceType.ProductionOrder)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        #region Main Menu

        #region UI Controls Parameters:

        internal class Controls
        { }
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

        // Only the Freeze call sits inside the try, so the catch covers just a failure of that one
        // call.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);                
            }
            catch (Exception ex)
            {
                // A failure is shown on the status bar under the form-init message key and also
                // registered with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after a failed freeze, so the form still ends up visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Methods
    }
}
