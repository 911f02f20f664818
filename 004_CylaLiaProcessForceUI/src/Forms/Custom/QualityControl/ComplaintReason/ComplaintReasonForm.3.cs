/*
 * Initializes the complaint reason form: it freezes the form, reports any error through the status
 * bar and the error handler, and then shows and unfreezes it. The nested data source, control and
 * choose-from-list holders declare no members, and the constructor only hands the application to
 * the base initializer.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// Registers the complaint reason layout under "DORBEFEN_CRS"; opening it requires a MANAGER
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/ComplaintReason/DORBEFEN_ComplaintReasonForm.xml", "DORBEFEN_CRS", RequiredLicenceType.MANAGER)]
    class ComplaintReasonForm : AbstractFormInitializer
    {
        public ComplaintReasonForm(Application application) : base(application)
        {

        }
        /// <summary>
        /// Holders for data source, control and choose-from-list ids; none declares a member.
        /// </summary>
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
        internal class Controls
        {

        }
        internal class ChooseFromLists
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing is the only step in the try, so the catch only reacts to this call
                // failing.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block shows the form and unfreezes it whether or not freezing threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
