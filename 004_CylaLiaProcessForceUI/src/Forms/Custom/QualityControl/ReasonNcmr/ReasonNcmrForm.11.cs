/*
 * The LoadForm attribute connects this initializer to the reason form id and its XML layout, along
 * with one id string and two licence types. InitializeForm freezes the form, then passes through
 * setup regions that hold no code. Exceptions are caught, shown on the status bar and registered
 * with ExceptionHandler. Finally, the form is made visible and unfrozen, so it is displayed even
 * after an error. The nested Controls, DataSources.UserDataSources and ChooseFromLists classes
 * carry no members.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// After the id, path and one-element array come the two licence values.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceQualityControl)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        // Hands the application object to the base class only.
        public ReasonNcmrForm(Application application) : base(application) { }

        // The attribute is applied with DisableLogging explicitly false, keeping this method's
        // logging on.
        [LogMessage(DisableLogging = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Keeping Freeze(true) inside the try guarantees the matching Freeze(false) in
                // finally, even when the freeze call throws.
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
                // Uses the shared form-init error key with ex.Message as its argument, like the
                // other forms in this group.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Registers the failure with ExceptionHandler, supplying the message, the flag
                // true and the exception itself.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This block runs whether or not initialization threw. Visible is set while the
                // form is still frozen, so unfreezing produces one redraw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members.
        internal class Controls { }

        // Wraps only the empty UserDataSources class.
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
