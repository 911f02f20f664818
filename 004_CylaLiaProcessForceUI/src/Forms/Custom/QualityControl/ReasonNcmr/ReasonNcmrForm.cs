/*
 * Registers the reason NCMR form under its license requirements. Its InitializeForm only freezes
 * the form, then always makes it visible and unfreezes it. Errors go to the status bar and the
 * error handler.
 */
using System;

using CylaLia.Core.UI.Forms;

using SAPbobsCOM;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using PostSharp.Patterns.Diagnostics;

    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        [Log(AttributeExclude = true)]
        public ReasonNcmrForm(SAPbouiCOM.Application application) : base(application)
        {}

        // No items are set up between freeze and unfreeze; only the display state is handled.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        // Empty nested classes for controls, data sources and choose-from lists, each with only a
        // constructor.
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
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
