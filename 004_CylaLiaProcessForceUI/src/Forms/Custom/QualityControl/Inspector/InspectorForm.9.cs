/*
 * Ties a form initializer to the inspector layout named in its LoadForm attribute, with the
 * missing XML documentation warning suppressed until the closing restore. The base class receives
 * the SAP Business One application, and InitializeForm freezes the given form, reports a failure
 * of that step, then shows and unfreezes the form.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;

    /// <summary>
    /// Opens from the layout file under form type DORBEFEN_Inspector; a ProcessForce or Trial licence
    /// allows it, and DORBEFEN_46 is passed as the attribute's string list.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Trial)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(SAPbouiCOM.Application application) : base(application)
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
                // The exception message is the sole argument for the message key, and the error
                // handler then records the same exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even when Freeze threw, so the form is made visible and released from
                // freezing whether or not an error was reported.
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
#pragma warning restore 1591
