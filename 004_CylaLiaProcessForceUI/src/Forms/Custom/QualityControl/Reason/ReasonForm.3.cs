/*
 * Initialises the reason form once the framework has loaded its XML layout, as named in the
 * attribute. InitializeForm freezes the form and routes any error to the status bar and the error
 * register. It always makes the form visible and unfreezes it. The nested Controls, DataSources
 * and ChooseFromLists classes declare nothing beyond constructors.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interactions.UDF;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Interactions.UDT;
using CylaLia.Core.SqlQueries;
using CylaLia.ProcessForce.Database;
using COM = CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Items;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Binds this class to form type DORBEFEN_Reason and its XML layout; the form is offered under
    /// either the enterprise or the standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.LicenceEnterprise, RequiredLicenceType.LicenceStandard)]
    class ReasonForm : AbstractFormInitializer
    {
        // Passes the SAP Business One UI application through to the base initializer; no fields
        // are set.
        public ReasonForm(Application application) :
            base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redrawing of the form; it is paired with the Freeze(false) in
                // the finally block.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Reached only if Freeze(true) throws, since nothing else is inside the try; the
                // error is shown on the status bar and then registered with the exception itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both success and failure, so the user always gets a visible, unfrozen
                // form; visibility is set before the freeze is lifted.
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

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
      }
    }
}
