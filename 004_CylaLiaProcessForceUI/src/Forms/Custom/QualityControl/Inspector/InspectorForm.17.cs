/*
 * Registers the inspector form for loading from its XML layout and prepares it when opened:
 * InitializeForm freezes the SAP Business One form, reports any failure to the status bar and to
 * ExceptionHandler, then shows and unfreezes it. The nested classes hold no members and only carry
 * the PostSharp Log aspect.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    [LoadForm("DORBEFEN_Inspector", @"UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.Full, RequiredLicenceType.Modulle_Core)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application) : base(application)
        {

        }
        public override void InitializeForm(Form form)
        {
            // The finally block runs whether Freeze(true) succeeded or threw, so the form is made
            // visible and unfrozen in both cases.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        [Log]
        internal class Controls
        {
        }
        [Log]
        internal class DataSources
        {
            [Log]
            internal class UserDataSources
            {
            }
        }

        [Log]
        internal class ChooseFromLists
        {
        }
    }
}
