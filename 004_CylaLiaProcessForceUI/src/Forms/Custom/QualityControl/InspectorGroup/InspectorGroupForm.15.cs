/*
 * Registers the Inspector Group form through its LoadForm attribute, which gives the form ID, the
 * XML layout, one ID and the QualityControl and ProcessForce licence types. InitializeForm freezes
 * the form, reports any failure, and always shows and unfreezes it afterwards.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_InspectorGrp", @"UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class InspectorGroupForm : AbstractFormInitializer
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
                // The error is reported to the user and logged, and then swallowed, so opening the
                // form goes on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This is reached on both paths, so a form whose freeze failed is still displayed.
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
