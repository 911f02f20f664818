/*
 * Finishes setup of the sampling table form after its XML layout loads. InitializeForm only
 * freezes the form. If that throws, the error goes to the status bar under the form-init message
 * key and is registered. In every case the form is then made visible and unfrozen.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.SamplingTable
{
    /// <summary>
    /// The LoadForm attribute ties this class to form type DORBEFEN_OSTB; the sampling table layout
    /// comes from the XML file.
    /// </summary>
    [UsedImplicitly]
    [LoadForm("UI/Forms/Custom/QualityControl/SamplingTable/DORBEFEN_SamplingTableForm.xml", new[] { "DORBEFEN_OSTB" })]
    class SamplingTableForm : AbstractFormInitializer
    {
        [Log]
        public SamplingTableForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // These run even after a failed freeze, so the form always ends up shown and
                // redrawing.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares only an empty constructor.
        [UsedImplicitly]
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
