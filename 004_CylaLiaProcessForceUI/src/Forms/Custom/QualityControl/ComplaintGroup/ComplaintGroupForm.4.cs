/*
 * Prepares the complaint group screen after its layout is loaded. The initializer freezes the
 * form, and whether or not that succeeds, it makes the form visible and unfreezes it. If freezing
 * throws, the message is shown on the status bar and the exception is registered, and the form
 * still appears.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// Binds this initializer to the stored layout and the "DORBEFEN_CGR" identifier, with the same
    /// COST_ACCOUNTING licence rule.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/ComplaintGroup/DORBEFEN_ComplaintGroupForm.xml", new string[]
    {
    "DORBEFEN_CGR"
    }, RequiredLicenceType.COST_ACCOUNTING)]
    class ComplaintGroupForm : AbstractFormInitializer
    {
        public ComplaintGroupForm(Application application) : base(application) { }


        internal class Controls
        {
            public Controls()
            { }
        }
        // Freezing comes first so that any later changes would not redraw piece by piece. The
        // finally block then shows and unfreezes the form even after a caught error.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

    }
}
