/*
 * Gives an XML-defined form an initializer that freezes it inside a try, reports any exception
 * through the status bar and ExceptionHandler, and finally shows and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    /// <summary>
    /// The attribute names the form, its layout resource, one extra identifier and the two licence
    /// types, Base and Full.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.Base, RequiredLicenceType.Full)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // An exception thrown here is caught below, so the method returns normally after
                // reporting it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block makes the form visible and releases the freeze, whether or not
                // Freeze(true) succeeded.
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
