/*
 * Initializes the complaint group form: it freezes the form, sends any error to the status bar and
 * the error handler, and then shows and unfreezes it. No data source, control or field is set up
 * here; the constructor only passes the application to the base initializer.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReasonGroup;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.Core.Common;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// Registers the complaint group layout under "DORBEFEN_CGR"; opening it requires a MANAGER
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/ComplaintGroup/DORBEFEN_ComplaintGroupForm.xml", "DORBEFEN_CGR", RequiredLicenceType.MANAGER)]
    class ComplaintGroupForm : AbstractFormInitializer
    {
        public ComplaintGroupForm(Application application) : base(application)
        {

        }
        /// <summary>
        /// Holder for control ids; declares no members.
        /// </summary>
        internal class Controls
        {

        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing is the only step in the try, so the catch only handles a failure of
                // this call.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block shows the form and releases the freeze even after an error.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
