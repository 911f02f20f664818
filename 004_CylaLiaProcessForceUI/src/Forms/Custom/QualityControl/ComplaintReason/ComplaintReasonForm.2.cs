/*
 * Sets up the complaint reason form. The initializer freezes the form and, in finally, always
 * shows and unfreezes it. An error during freezing is reported on the status bar and registered,
 * yet the form still appears. The nested classes are empty and carry only constructors.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.API.Core.MarkerTypes;
using CylaLia.Core.UI.Events.EventProperties;
using CylaLia.Core.UI.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.User;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.Ncmr;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;

using CylaLia.ProcessForce.UI.Events.Wizards;
using CylaLia.ProcessForce.API.Interfaces.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// Binds the initializer to the form XML at the given path, the form type in the array and two
    /// licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/ComplaintReason/DORBEFEN_ComplaintReasonForm.xml", new string[] { "DORBEFEN_CRS" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Basic)]
    internal class ComplaintReasonForm : AbstractFormInitializer
    {
        public ComplaintReasonForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Uses the same init-error message key as the other form initializers in this
                // document, passing only ex.Message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not Freeze threw, leaving the form visible and not frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources { public UserDataSources() { } }
        }
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion
    }
}
