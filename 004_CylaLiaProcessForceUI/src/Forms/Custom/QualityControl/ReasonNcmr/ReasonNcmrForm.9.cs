/*
 * Sets up the Reason Ncmr form: the attribute links the form id to its XML layout and licence
 * types, and InitializeForm freezes the form for setup, reports any error, and shows and unfreezes
 * the form whether or not setup succeeded.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ProcessForceObjects.Objects;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using BoFieldsType = SAPbobsCOM.BoFieldTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Gives the form id and XML layout path and marks PPLANNING and PCAPACITY as the required
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.PPLANNING, RequiredLicenceType.PCAPACITY)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws during setup. If it throws, the message is shown on the
                // status bar and the error is registered, not propagated.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on both the success and error paths, so the form never stays hidden or
                // frozen after InitializeForm returns.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // This nested class and the others below it declare no members, and their constructors are
        // empty.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        /// <summary>
        /// class contains Datasourcess declaration
        /// </summary>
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

        /// <summary>
        /// class contains ChoosefromList declaration
        /// </summary>
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
