/*
 * Finishes setup of the vehicle inspection reasons form after its XML layout loads. InitializeForm
 * freezes the form, reports any exception on the status bar under the form-init message key and
 * registers it, then always shows and unfreezes the form. The nested classes group names by form
 * area and declare only empty constructors.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{
    /// <summary>
    /// The LoadForm attribute ties this class to form type DORBEFEN_VIR and its XML layout, so the
    /// controls come from that file and this class only finishes setup after the form loads.
    /// </summary>
    [UsedImplicitly]
    [LoadForm("UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml", new[] { "DORBEFEN_VIR" })]
    class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        [Log]
        public VehicleInsepctionReasonsForm(Application application) : base(application)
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
                // The message key selects the status bar text, and ex.Message is passed with it.
                // The same exception is then registered with the flag set to true.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Placed in finally so a failed freeze still leaves the form visible and
                // redrawing.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        [UsedImplicitly]
        internal class Controls
        {
            public Controls()
            {
            }
        }

        // Groups data source names. Its inner UserDataSources class is empty apart from its
        // constructor.
        [UsedImplicitly]
        internal class DataSources
        {
            public DataSources()
            {
            }

            [UsedImplicitly]
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        [UsedImplicitly]
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
