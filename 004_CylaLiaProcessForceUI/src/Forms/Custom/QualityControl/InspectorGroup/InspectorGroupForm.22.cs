/*
 * Registers the inspector group form from its XML layout under the QualityControl and Base
 * licences. InitializeForm wraps a single Freeze call in a try block and reports any error. Its
 * finally block then makes the form visible and unfreezes it.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Base)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application)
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
                // The message key and the exception text go to the status bar, and then the same
                // exception goes to the central handler. This catch does not rethrow, so a failed
                // freeze does not stop the form from being shown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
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
    }
}
