/*
 * The LoadForm attribute pairs this initializer with a form type id, an XML layout path, a
 * one-element string array and two licence types. InitializeForm freezes the form and then runs a
 * try block whose regions contain no statements, so no controls, data sources, bindings or
 * choose-from-lists are set up here. If an exception is raised, it is reported on the status bar
 * and registered with ExceptionHandler. The finally block then shows the form and unfreezes it, so
 * the form appears even when initialization fails.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Both licence values are passed as attribute arguments after the id array.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceQualityControl)]
    class DefectForm : AbstractFormInitializer
    {
        // Only hands the application object to the base initializer.
        public DefectForm(Application application) : base(application) { }

        // DisableLogging is set to false, so logging stays on for InitializeForm.
        [LogMessage(DisableLogging = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redrawing during setup. Because this call sits inside the try,
                // a failure here still reaches the finally block that unfreezes the form.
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
                // Shows the exception message under the shared form-init error key used by every
                // form in this group.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Passes the message, the flag true and the exception object, so the failure is
                // recorded as well as displayed.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after success or failure. Visible is set while the form is still frozen, so
                // unfreezing redraws it once in its final state.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members.
        internal class Controls { }

        // Holds only an empty nested UserDataSources class.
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
