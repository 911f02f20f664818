/*
 * Sets up a form from its XML layout that requires the TableStructures licence. On initialisation
 * the form is frozen, then shown and unfrozen. A failure is sent both to the status bar and to the
 * exception handler.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    #region Form

    /// <summary>
    /// Unlike the other forms here, this one requires RequiredLicenceType.TableStructures rather
    /// than QualityControl; it also carries a single identifier and a true flag.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",
        new[] {"DORBEFEN_4"},
        RequiredLicenceType.TableStructures,
        true)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        [Log]
        public InspectorNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Freeze(true) is the only guarded call; Visible = true and Freeze(false) in finally run
        // even after it fails, so the form is never left hidden or frozen by this method.
        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception exception)
            {
                // The user sees the shared init-error message with the exception text, and the
                // error is also registered together with the exception object.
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

        // Controls, DataSources, UserDataSources and ChooseFromLists hold no members.
        internal class Controls
        {
        }

        #endregion

        #region DataSources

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
