/*
 * Sets up the inspector group form that the LoadForm attribute names. The constructor only
 * forwards the application to the base class, and InitializeForm freezes the form, reports any
 * failure on the status bar and to the error handler, then shows and unfreezes it.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;

    /// <summary>
    /// Opens from the layout file under form type DORBEFEN_InspectorGrp; a ProcessForce or Trial
    /// licence allows it, and DORBEFEN_47 is passed as the attribute's string list.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Trial)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redrawing of the form until the Freeze(false) call below.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this is in the finally block, showing and unfreezing also happen after a
                // failed Freeze, so the error does not leave the form hidden.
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
#pragma warning restore 1591
