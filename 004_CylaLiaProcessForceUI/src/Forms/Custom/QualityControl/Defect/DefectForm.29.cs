/*
 * Sets up a QualityControl form whose layout comes from an XML file. When the form is initialised
 * it is frozen, then made visible and unfrozen. Any failure is shown on the status bar and
 * registered with the exception handler. The constructor passes the application to the base class
 * and keeps no state of its own.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    #region Form

    /// <summary>
    /// The attribute carries the XML layout path, a one-element identifier array, the
    /// QualityControl licence requirement and a true flag; the class body sets none of these.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
        new[] {"DORBEFEN_42"},
        RequiredLicenceType.QualityControl,
        true)]
    internal class DefectForm : AbstractFormInitializer
    {
        [Log]
        public DefectForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Only Freeze(true) sits inside try, so only its exception is caught; the finally block
        // runs in every case, leaving the form visible and unfrozen even when freezing threw.
        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception exception)
            {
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

        // Controls, DataSources, UserDataSources and ChooseFromLists declare no members.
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
