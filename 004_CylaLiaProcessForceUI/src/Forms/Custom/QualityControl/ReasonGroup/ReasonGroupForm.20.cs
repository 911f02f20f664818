/*
 * Registers the reason group form with its XML layout under the QualityControl and Base licences.
 * InitializeForm tries to freeze the form and reports a failure through the status bar and the
 * exception handler without rethrowing. It always finishes by making the form visible and
 * unfrozen.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Base)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application)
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
                // The flag is passed as true and the exception object itself goes along, so the
                // handler gets the full error and not only its message text.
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
