/*
 * Registers an XML-backed form through its attribute and initializes it by freezing it, then, in a
 * finally block, setting it visible and unfreezing it, while reporting any error from the freeze.
 */
using System;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    /// <summary>
    /// The arguments are the form identifier, the layout file path, a one-element identifier array
    /// and the Base and Full licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.Base, RequiredLicenceType.Full)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) is the only guarded call, and its exception is reported rather than
                // propagated.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set before unfreezing, and both steps run even after an error in
                // the try block.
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
