/*
 * Sets up the inspector group form. The LoadForm attribute ties the DORBEFEN_InspectorGrp form
 * type to its XML layout and licence types, and InitializeForm runs for each created form,
 * wrapping its setup in a freeze that is lifted at the end.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Binds this initializer to the DORBEFEN_InspectorGrp form type and its layout file;
    /// QualityControl and Standard licences are both listed.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {
        }

        // Freezing is the only setup step. The finally block still makes the form visible and
        // unfreezes it when Freeze(true) has thrown.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Shows the error to the user under a message key, then logs it with the exception
                // attached, so the exception is not rethrown to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
