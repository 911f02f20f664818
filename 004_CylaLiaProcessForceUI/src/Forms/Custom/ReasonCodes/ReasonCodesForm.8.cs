/*
 * Initializes the reason codes screen, registered under form type DORBEFEN_79 with the
 * BasicProduction licence level. The base class receives the application object in the
 * constructor. InitializeForm brackets its work between Freeze(true) and a finally that calls
 * Freeze(false). An exception in the freeze goes to the status bar instead of propagating, so the
 * caller sees no exception.
 */
using CylaLia.Core.ServiceLocation;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;
using System.Runtime.CompilerServices;
using SAPbouiCOM;
using CylaLia.Core.UI.Enums;
using CylaLia.ProcessForce.UI.Forms.UDOForm;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Reasons.DTO;
using CylaLia.ProcessForce.Repository.Reasons;
using CylaLia.ProcessForce.UI.Forms.MatrixFormComponent;
using CylaLia.ProcessForce.API.Reasons;
using CylaLia.ProcessForce.Repository;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Menu.Items;
using CylaLia.ProcessForce.UI.Menu.Extension;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    /// <summary>
    /// Binds this initializer to ReasonCodesForm.xml under form type DORBEFEN_79, requiring the
    /// BasicProduction licence level.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new string[] { "DORBEFEN_79" }, RequiredLicenceType.BasicProduction)]
    class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }
        // Unlike the item text and label initializers, this class declares no nested identifier
        // classes, so initialization is its only member besides the constructor.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error is reported with the same resource key that the other form
                // initializers use, plus the exception message.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);

            }
            finally
            {
                // Because this sits in finally, the form is unfrozen even after an error has been
                // reported.
                form.Freeze(false);
            }
        }
    }
}
