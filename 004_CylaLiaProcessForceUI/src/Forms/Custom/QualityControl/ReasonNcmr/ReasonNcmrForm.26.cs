/*
 * Sets up a QualityControl form from its XML layout. On initialisation the form is frozen, then
 * shown and unfrozen. A failure is shown on the status bar and registered with the exception
 * handler. The constructor only hands the application to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.IO;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.License.RequiredLicenceType;
using SAPbobsCOM;
using CylaLia.Core.UI.Interfaces;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    #region Form

    /// <summary>
    /// The attribute gives the layout path, one identifier, the QualityControl licence and a true
    /// flag.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
        new[] {"DORBEFEN_5"},
        RequiredLicenceType.QualityControl,
        true)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        [Log]
        public ReasonNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The finally block runs after either outcome of Freeze(true), so the form ends up visible
        // and unfrozen even when the try step threw.
        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception exception)
            {
                // The message key is the same init-error key the other forms use; the exception
                // text fills in the detail.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls

        internal class Controls
        {
        }

        #endregion

        #region DataSources

        // DataSources and its nested UserDataSources, like Controls and ChooseFromLists, are
        // empty.
        internal class DataSources
        {
            #region UserDataSources

            internal class UserDataSources
            {
            }

            #endregion
        }

        #endregion

        #region ChooseFromLists

        internal class ChooseFromLists
        {
        }

        #endregion
    }

    #endregion
}
