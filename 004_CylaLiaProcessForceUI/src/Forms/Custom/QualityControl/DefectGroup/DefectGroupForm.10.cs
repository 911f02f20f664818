/*
 * The LoadForm attribute registers this initializer for the defect-group form id and its XML
 * layout, with one id string and two licence types. InitializeForm wraps an empty sequence of
 * setup regions in a frozen try block. Any exception there is shown on the status bar and passed
 * to ExceptionHandler. The form is made visible and unfrozen in finally on every path. Unlike its
 * sibling forms, the class declares only one nested class, Controls.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// The id array holds a single string, and the two licence values follow it.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceQualityControl)]
    class DefectGroupForm : AbstractFormInitializer
    {
        // Forwards the application object to AbstractFormInitializer.
        public DefectGroupForm(Application application) : base(application) { }

        // Setting DisableLogging to false keeps logging active for this override.
        [LogMessage(DisableLogging = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze sits inside the try so that the finally block's Freeze(false) always runs
                // after it.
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
                // The error key is shared with the other forms in this group, and ex.Message is
                // passed as its argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Registers the message and the exception object, with the flag passed as true.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set before unfreezing, so the single redraw on Freeze(false) shows
                // the form as left by initialization, including after an error.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members.
        internal class Controls { }
    }
}
