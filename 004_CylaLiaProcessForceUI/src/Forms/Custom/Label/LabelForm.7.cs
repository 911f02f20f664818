/*
 * Registers the label form. Its InitializeForm only freezes the form and then unfreezes it, and
 * any error from the freeze is shown on the status bar. The nested classes declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;
    using Exception = System.Exception;

    /// <summary>
    /// Binds form type DORBEFEN_Label to its XML layout and menu DORBEFEN_61; both the Labels and
    /// DataImporter licence types are listed for it.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.Labels, RequiredLicenceType.DataImporter)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Nothing runs between this freeze and the unfreeze in the finally block.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Uses the shared form-init error key and passes the exception message as its
                // argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
            }
            finally
            {
                // Because this is in finally, the unfreeze runs both after a successful freeze and
                // after the error has been displayed.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
