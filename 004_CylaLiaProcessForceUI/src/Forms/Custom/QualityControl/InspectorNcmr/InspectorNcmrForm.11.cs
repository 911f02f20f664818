/*
 * The LoadForm attribute ties this initializer to the inspector form id, its XML layout, a
 * one-element id array and two licence requirements. InitializeForm freezes the form and enters a
 * try block in which every setup region is empty. A catch reports any exception on the status bar
 * and registers it with ExceptionHandler. The finally block then sets the form visible and
 * unfreezes it, whatever happened before. Controls, DataSources with its nested UserDataSources,
 * and ChooseFromLists are declared without members.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controller;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using SAPbouiCOM;
using CylaLia.Core.Common;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Settings;
using CylaLia.ProcessForce.UI.Forms.AOP;
using CylaLia.ProcessForce.UDO;
using CylaLia.ProcessForce.UDT;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DataBinding.ValueBinding;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Authorization;
using CylaLia.ProcessForce.API.UDT;
using CylaLia.ProcessForce.Finance.Cost;
using CylaLia.ProcessForce.Finance.OJDT;
using CylaLia.ProcessForce.ServiceLayerAPI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// The form id, layout path and array string are passed as literals, followed by the two
    /// licence values.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceQualityControl)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        // Passes the application to the base constructor and adds nothing else.
        public InspectorNcmrForm(Application application) : base(application) { }

        // DisableLogging = false leaves logging enabled for InitializeForm.
        [LogMessage(DisableLogging = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Redrawing stays suspended until the finally block; placing this call inside the
                // try makes that block run even if the freeze itself throws.
                form.Freeze(true);

                #region Controls

                #endregion Controls

                #region FormSettings

                #endregion FormSettings

                #region DataSources

                #region DBDataSources

                #endregion DBDataSources

                #region UserDataSources

                #endregion UserDataSources

                #region UDTDataSources

                #endregion UDTDataSources

                #region UDODataSources

                #endregion UDODataSources

                #region DataTables

                #endregion DataTables

                #endregion DataSources

                #region FormDataBinding

                #endregion FormDataBinding

                #region ChooseFromLists

                #endregion ChooseFromLists
            }
            catch (Exception ex)
            {
                // Displays the exception text with the shared form-init error key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Records the same failure through ExceptionHandler, handing over both the message
                // and the exception, with the flag true.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both the success and failure paths. Making the form visible before
                // Freeze(false) lets the unfreeze draw it in one pass.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members.
        internal class Controls { }

        // Contains only the empty UserDataSources class.
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        // Declares no members.
        internal class ChooseFromLists
        { }
    }
}
