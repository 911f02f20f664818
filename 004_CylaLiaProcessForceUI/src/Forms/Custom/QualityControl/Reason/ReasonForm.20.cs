/*
 * Sets up the reason form. The attribute ties it to its XML layout and licences, and
 * InitializeForm only surrounds a Freeze call with error reporting. The form is then shown and
 * unfrozen in the finally block.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Loads DORBEFEN_ReasonForm.xml under the form type DORBEFEN_Reason and requires both the
    /// QualityControl and the Base licence.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Base)]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application)
            : base(application)
        {
        }

        // Receives an existing Form and freezes it first, so the SAP Business One client does not
        // redraw while setup runs. The finally block releases that freeze even when setup fails.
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
                form.Visible = true;
                // Visible is set before the freeze is lifted, and both steps run even when
                // Freeze(true) threw.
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
