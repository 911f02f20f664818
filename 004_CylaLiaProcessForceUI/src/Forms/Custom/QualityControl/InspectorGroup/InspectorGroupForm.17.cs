/*
 * Registers the inspector group form with its XML layout and licence requirements. On open it
 * freezes the form, sends any failure to the status bar and ExceptionHandler, and then shows and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    [LoadForm("DORBEFEN_InspectorGrp", @"UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.Full, RequiredLicenceType.Modulle_Core)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {

        }


        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error is shown to the user first and then registered. The catch itself does
                // not rethrow, so control moves on to the finally block.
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
        }
    }
}
