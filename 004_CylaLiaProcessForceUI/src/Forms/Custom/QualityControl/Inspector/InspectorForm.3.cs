/*
 * Sets up the inspector form when it opens. The framework builds the form from the XML layout
 * named in the attribute. InitializeForm then freezes the form, reports any failure to the status
 * bar and the error register, and leaves the form visible and unfrozen. The nested classes hold
 * only empty constructors.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Binds this class to form type DORBEFEN_Inspector and its XML layout; the form is offered under
    /// either the enterprise or the standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.LicenceEnterprise, RequiredLicenceType.LicenceStandard)]
    class InspectorForm : AbstractFormInitializer
    {
        // Passes the SAP Business One UI application to the base initializer; no other state is
        // set here.
        public InspectorForm(Application application) :
            base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) stops the form from redrawing; the finally block always makes the
                // matching Freeze(false) call.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Only the freeze call sits inside the try, so only its failure lands here; the
                // resource key selects the form-init error text, shown together with the exception
                // message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not freezing threw, so the form is shown and redrawing resumes
                // in every case; visibility is set before the unfreeze.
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
