/*
 * Declares the Reason NCMR form for the form loader with its type id, XML layout path, one further
 * id and the licences it requires. When the form opens, it is frozen and any error is reported.
 * The finally block then makes the form visible and unfreezes it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.ProcessForce.Tools.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    [LoadForm("DORBEFEN_ReasonNcmr", @"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" },
              RequiredLicenceType.License_PPR_AgilePro, RequiredLicenceType.License_QC)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer. This class adds no state of its
        // own.
        public ReasonNcmrForm(global::SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error is reported twice: once to the user on the status bar, and once to the
                // exception handler with the exception itself attached. Neither call stops the
                // finally block from showing the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
