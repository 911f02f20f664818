/*
 * Ties the label screen to its layout file, its menu entry and two licence values, and on setup
 * only freezes the form and then unfreezes it, showing any failure in the status bar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataSources;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Labels.LabelDefinitions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.UserForms.Controls;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// The layout file name carries a DORBEFEN_ prefix, unlike the reason screens. The screen is tied
    /// to menu entry DORBEFEN_61.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.Extended, RequiredLicenceType.Base)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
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
                // The exception text is passed along with the message key, so the user sees why
                // setup failed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Unfreezing in finally runs on both success and failure, so the form is never
                // left frozen and unable to redraw.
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
    }
}
