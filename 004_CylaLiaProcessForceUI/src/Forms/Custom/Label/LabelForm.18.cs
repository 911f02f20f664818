/*
 * Initializes the label screen, which needs only the BasicProduction licence level. InitializeForm
 * freezes the form and unfreezes it in finally, so it is released whether or not an exception
 * occurs. An exception raised while freezing is passed to the status bar as an error with the
 * shared form-init message key.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.ServiceLocation;
using CylaLia.Core.Dependencies;
using CylaLia.ProcessForce.Repository.Managers;
using CylaLia.Core;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UDT;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Loads DORBEFEN_LabelForm.xml as form type DORBEFEN_61, gated on the BasicProduction licence level.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.BasicProduction)]
    class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // This is the only statement protected by the catch below.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);

            }
            finally
            {
                // This runs after the catch as well, so an error message is followed by unfreezing
                // the form.
                form.Freeze(false);
            }
        }
        internal class Controls
        {
        }
        // This class contains only an empty UserDataSources class and has no Controls entries.
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
