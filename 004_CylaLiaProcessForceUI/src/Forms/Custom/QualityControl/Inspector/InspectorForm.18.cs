/*
 * Prepares the Inspector quality-control form. The LoadForm attribute binds the class to its form
 * id, XML layout and licence types. InitializeForm wraps setup in a freeze, reports any failure,
 * and always leaves the form shown and unfrozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The text key selects the form-init error message, shown alongside the exception
                // text, and RegisterError then records the same exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs even when Freeze(true) throws, so a failed setup still leaves the form
                // visible with screen updates resumed.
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
