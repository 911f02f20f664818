/*
 * Opens the sampling table form. Inside a try it freezes the form, and a finally block shows and
 * unfreezes it, so the form appears even when freezing throws. The method sets up no controls
 * itself.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SapBouiCOM = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.SamplingTable
{
	/// <summary>
	/// Registers the form under its type id and layout file, bound to the DORBEFEN_OSTB object, with
	/// both licences required.
	/// </summary>
	[LoadForm("DORBEFEN_SamplingTbl",
        "UI/Forms/Custom/QualityControl/SamplingTable/DORBEFEN_SamplingTableForm.xml",
        new string[] { "DORBEFEN_OSTB" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.Basic)]
    internal class SamplingTableForm : AbstractFormInitializer
    {
        public SamplingTableForm(SapBouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SapBouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // A failure is shown on the status bar under the shared init-error message key and
                // then registered; it is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This form sets Visible, where the quality plan form sets VisibleEx.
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
