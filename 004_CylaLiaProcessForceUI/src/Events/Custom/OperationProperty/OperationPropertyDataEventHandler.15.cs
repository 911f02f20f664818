/*
 * Checks each operation property record before it is added, updated or deleted, and adjusts the
 * form after a record loads, for the form type "DORBEFEN_OperationProp". Each handler that does
 * work builds a new bean through UdoFactoryClass and fills it from the form with LoadFromForm. It
 * then asks the bean for a verdict or a form change. A false bubble result stops the pending
 * database action, and the add and update paths also show bean exceptions on the status bar.
 * HandleEvent filters these handlers to that one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against, so the two strings
    /// must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// The bean is filled from the form before LoadToFormBeforeAdd runs, so that call sees the
        /// values the user entered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                IOperationProperty _UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
                (_UDOBean as UIUDOBean).LoadFromForm(_form);
                try
                {
                    // The result of LoadToFormBeforeAdd decides whether the add goes ahead. If it
                    // throws, the error goes to the status bar and the add is blocked.
                    SetBubbleEvent((_UDOBean as UIUDOBean).LoadToFormBeforeAdd(_form));
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// No work follows a completed add, and an exception raised inside the try is rethrown
        /// unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The bean reads the edited form first, so LoadToFormBeforeUpdate judges the values about
        /// to be saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                IOperationProperty _UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
                (_UDOBean as UIUDOBean).LoadFromForm(_form);
                try
                { 
                    // Same rule as the add path: the bean's result decides the update, and an
                    // exception is shown on the status bar and blocks the update.
                    SetBubbleEvent((_UDOBean as UIUDOBean).LoadToFormBeforeUpdate(_form));
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// The form here comes from the application's active form rather than from
        /// businessObjectInfo, unlike the other handlers.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IOperationProperty _UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty);
                try
                {
                    // The form stays frozen while the bean loads and checks, and the finally block
                    // unfreezes it whether the check passes, fails or throws.
                    _form.Freeze(true);
                    (_UDOBean as UIUDOBean).LoadFromForm(_form);
                    // When CanDelete is false, the bean's ErrorDescription goes with the blocked
                    // event as the reason. When it is true, the bubble value is left untouched and
                    // the delete continues.
                    if (!_UDOBean.CanDelete())
                        SetBubbleEvent(false, _UDOBean.ErrorDescription);
                }
                catch (System.Exception ex)
                {

                    // Any exception while loading or checking blocks the delete and passes its
                    // message along, with no status bar call as in the add and update paths.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// After a record loads, the bean is filled from the form and written back with LoadToForm,
        /// and then the edit state of the code field is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = businessObjectInfo.CurrentForm;
                IOperationProperty _UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
                (_UDOBean as UIUDOBean).LoadFromForm(_form);
                (_UDOBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(_form);
                // View mode is left as is; any other mode is set to OK mode, so the freshly loaded
                // data does not count as a pending change.
                if (_form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    _form.Mode = BoFormMode.fm_OK_MODE;
                    // For mode mask 1, "oprCodBox" is made non-editable when CanDelete is false
                    // and editable when it is true. This ties editing of the code to whether the
                    // record could be deleted.
                    if (!_UDOBean.CanDelete())
                        _form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                            BoModeVisualBehavior.mvb_False);
                    else
                        _form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                            BoModeVisualBehavior.mvb_True);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the string exactly, with case counting, so data
        /// events from every other form skip this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
