/*
 * Binds a form type identifier, XML layout path, string list and two licence types through
 * LoadForm, and overrides InitializeForm with a freeze, report, show and unfreeze sequence. Its
 * only nested class, Controls, declares no members.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                // A failed freeze appears on the status bar under the form-initialization message
                // key, with the exception text as the only argument. It is then passed to
                // ExceptionHandler together with its message and the exception itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
