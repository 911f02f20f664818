/*
 * Sets up the DORBEFEN_VIR vehicle inspection reasons form. InitializeForm freezes the form and
 * runs the base initialisation. It then passes the form to UDFInitializator.InitializeUserFields
 * together with a vehicle inspection reasons document, which UdoFactoryClass builds with a null
 * first argument. Errors are shown on the status bar and registered, not rethrown, and the form is
 * always made visible and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspectionReasons;
    using SAPbouiCOM;
    using Tools = CylaLia.Core.UI.Tools;
    using Exceptions = CylaLia.Core.Exceptions;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.ProcessForce.API.UI.Tools;
    /// <summary>
    /// Registered for form UID DORBEFEN_VIR and loaded from the named XML; needs an SE licence and a
    /// Basic subscription.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(XmlPath: "UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml", FormUID: new string[] { "DORBEFEN_VIR" }, LicenceType: RequiredLicenceType.SE, SubscriptionType: RequiredLicenceType.Basic)]
    [Log]
    internal class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        public VehicleInsepctionReasonsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                base.InitializeForm(form);
                // Runs only after base.InitializeForm returns. An exception from the factory or
                // the initialiser skips straight to the catch, and the finally block still shows
                // the form.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(null, ObjectTypes.VehicleInspectionReasons), ref form);

            }
            catch (Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
