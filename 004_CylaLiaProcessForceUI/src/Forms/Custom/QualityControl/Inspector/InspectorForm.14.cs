/*
 * Prepares a form loaded from an XML layout. The LoadForm attribute ties the class to a form id, a
 * layout path, an id list and two licence types. InitializeForm freezes the form, reports any
 * exception instead of rethrowing it, and then makes the form visible and unfreezes it whether or
 * not the freeze failed. The nested Controls, DataSources and ChooseFromLists classes declare no
 * members.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.PF_QC, RequiredLicenceType.Any)]
    class InspectorForm : AbstractFormInitializer
    {
        // Hands the application to the base initializer and keeps no state of its own.
        public InspectorForm(SAPbouiCOM.Application application) : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally block runs after success or a caught exception, so the form is still
                // shown after a failed freeze.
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
