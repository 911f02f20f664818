/*
 * Sets up the Inspector Ncmr form: the attribute binds the form id to its XML layout and licence
 * types, and InitializeForm freezes the form during setup, reports any failure, and in every case
 * makes the form visible and unfreezes it.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Names the form id and XML layout path and lists PPLANNING and PCAPACITY as the required
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.PPLANNING, RequiredLicenceType.PCAPACITY)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redrawing during setup. An exception here goes to the status
                // bar and the error register instead of the caller.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally block runs after success or failure, so the form is always shown and
                // released from its freeze.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The nested Controls, DataSources and ChooseFromLists classes have no members, and their
        // constructors do nothing.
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
