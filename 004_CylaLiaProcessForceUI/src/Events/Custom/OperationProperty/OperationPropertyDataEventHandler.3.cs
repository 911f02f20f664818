/*
 * Checks operation property records on the "DORBEFEN_OperationProp" form before they are added,
 * updated or deleted, and sets up the form after a record loads. Each handler builds a new
 * operation property bean from the form, so no state is kept between events. The bean's answer, or
 * any exception it throws, is turned into SetBubbleEvent, and false cancels the pending action.
 * The after-add and after-update hooks do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// Attribute and HandleEvent both bind this handler to the form type "DORBEFEN_OperationProp";
    /// change them together or events stop arriving.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form's values into the bean and lets LoadToFormBeforeAdd decide whether the
        /// add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                API.Documents.OperationProperty.IOperationProperty ouUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.upOperationProperty) as API.Documents.OperationProperty.IOperationProperty;
                (ouUDO as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bean's result decides whether the add goes ahead. If LoadToFormBeforeAdd
                    // throws, the error goes to the status bar and the add is cancelled.
                    SetBubbleEvent((ouUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // Status text is the translated "DORBEFEN_AddError" message, then a colon and the
                    // exception text.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                // Errors from creating or loading the bean are not caught by the inner block. They
                // are rethrown unchanged, and no SetBubbleEvent call is made for them.
                throw;
            }
        }

        /// <summary>
        /// Empty body: nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the add check, but calls LoadToFormBeforeUpdate and reports failures under
        /// the "DORBEFEN_UpdateError" message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                API.Documents.OperationProperty.IOperationProperty ouUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.upOperationProperty) as API.Documents.OperationProperty.IOperationProperty;
                (ouUDO as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same rule as the add check: the bean's result gates the update, and an
                    // exception here reaches the status bar and cancels the update.
                    SetBubbleEvent((ouUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empty body: nothing runs after a successful update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the application's active form rather than businessObjectInfo.CurrentForm, so it
        /// relies on the operation property form being in front when the delete starts.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form formu = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.OperationProperty.IOperationProperty ouUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.upOperationProperty);
                try
                {
                    // Freezes the form while the bean reads it. The finally block unfreezes it on
                    // every path, including when the load or CanDelete throws.
                    formu.Freeze(true);
                    (ouUDO as API.Core.UIUDOBean).LoadFromForm(formu);

                    // A false CanDelete cancels the delete and passes the bean's ErrorDescription
                    // to SetBubbleEvent, which differs from the status-bar reporting used for add
                    // and update.
                    if (!ouUDO.CanDelete())
                        SetBubbleEvent(false, ouUDO.ErrorDescription);
                }
                catch (System.Exception exc)
                {
                    // An exception while loading or checking also cancels the delete, with the
                    // exception text as the message.
                    SetBubbleEvent(false, exc.Message);

                }
                finally
                {
                    formu.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the bean from the loaded record and writes it back with LoadToForm, then sets
        /// the form's mode and the code field's editability.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                API.Documents.OperationProperty.IOperationProperty ouUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.upOperationProperty) as API.Documents.OperationProperty.IOperationProperty;
                (ouUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (ouUDO as API.Core.UIUDOBean).LoadToForm(form);
            
                // In view mode the handler stops after LoadToForm. It does not change the mode and
                // does not touch oprCodBox.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Putting the form in OK mode after LoadToForm means the writes just made
                    // don't leave it in update mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!ouUDO.CanDelete())
                    {
                        // When the record can't be deleted, oprCodBox is made non-editable and the
                        // method returns early.
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                        return;
                    }
                    // Otherwise oprCodBox is made editable again, which undoes a lock left over
                    // from a record shown earlier.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx with
        /// "DORBEFEN_OperationProp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            }
            catch (System.Exception)
            {

                throw;
            }
        }
    }
}
