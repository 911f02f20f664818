/*
 * Registers a form that is built from an XML layout and opens only under the QualityControl and
 * Base licences. Its one piece of runtime work is InitializeForm. That method freezes the form,
 * reports any failure on the status bar and to the exception handler, and always ends by showing
 * and unfreezing the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.SystemTables;
using CylaLia.ProcessForce.Database.SystemTables.UDOBases;
using CylaLia.ProcessForce.Database.UDOModels;
using CylaLia.ProcessForce.Database.UDOModels.QualityControl;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using LogMe = CylaLia.Core.LoggerNsp.Logger;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// The attribute links the form type to its XML layout, a one-element string array and the two
    /// licence types the form needs.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Base)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // This runs whether or not Freeze threw, so a failure still leaves the form
                // visible with its freeze released.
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
