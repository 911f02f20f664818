/*
 * Runs checks and form refreshes for the operation property form's data events, using an operation
 * property document built from the form's current values. Each handler that does work creates a
 * fresh document through the factory, fills it with LoadFromForm, then calls one of its checks or
 * load methods. Before add and update, the document's answer becomes the bubble flag. Before
 * delete, CanDelete decides. After load, the form is refilled and the code box's editability is
 * set. No state is kept between events, and HandleEvent limits the handler to one form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.API.Documents.OperationProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The attribute and HandleEvent both key on "DORBEFEN_OperationProp"; change them together or
    /// events stop reaching this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {

        }

        /// <summary>
        /// LoadFromForm runs first, so the document holds the form's current values before
        /// LoadToFormBeforeAdd is asked whether the add may go on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;


                // The shared document type enum is cast to ObjectTypes by numeric value, so the
                // two enums must keep matching numbers for this to select the operation property
                // document.
                IOperationProperty iOperationProperty = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)ProcessForce.API.Documents.Common.DocumentObjectType.OperationProperty) as IOperationProperty;
                (iOperationProperty as UIUDOBean).LoadFromForm(form);
               
                try
                {
                    // The bean's result becomes the bubble flag, so a false return cancels the
                    // add. If this throws, the error goes to the status bar and the add is
                    // cancelled.
                    SetBubbleEvent((iOperationProperty as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception exc)
                {
                    // The message joins the translated add-error text and the exception text, for
                    // example "<translated text>: <exception message>", and shows it briefly as an
                    // error.
                    Connection.ConnectionHolder.Application.StatusBar.SetText( string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message),BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                  
              
            }
            catch (System.Exception exc)
            {
                // A failure in the factory or in LoadFromForm is not caught by the inner block, so
                // it reaches the caller here with its stack trace kept, and the bubble flag is
                // left unset.
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after an add; the try/rethrow only keeps the shape of the other
        /// handlers.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the add path but calls LoadToFormBeforeUpdate, and its error message uses the
        /// update-error translation key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;


                IOperationProperty iOperationProperty = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)ProcessForce.API.Documents.Common.DocumentObjectType.OperationProperty) as IOperationProperty;
                (iOperationProperty as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((iOperationProperty as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception exc)
                {
                    Connection.ConnectionHolder.Application.StatusBar.SetText( string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message),BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }           }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is used here rather than businessObjectInfo.CurrentForm as in
                // the other handlers.
                var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IOperationProperty oOperationProp = (IOperationProperty)UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)ProcessForce.API.Documents.Common.DocumentObjectType.OperationProperty);
                try
                {
                    // Freezing stops redraws while the document reads the form, and the finally
                    // block unfreezes it even when loading or CanDelete throws.
                    form.Freeze(true);
                    (oOperationProp as UIUDOBean).LoadFromForm(form);
                 
                    // Only a refusal touches the bubble flag, which cancels the delete with the
                    // document's ErrorDescription. When deletion is allowed, the event goes on
                    // unchanged.
                    if (!oOperationProp.CanDelete())
                        SetBubbleEvent(false, oOperationProp.ErrorDescription);
                }
                catch(System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally { form.Freeze(false); }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;


                IOperationProperty iOperationProperty = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)ProcessForce.API.Documents.Common.DocumentObjectType.OperationProperty) as IOperationProperty;
                (iOperationProperty as UIUDOBean).LoadFromForm(form);
              
                (iOperationProperty as UIUDOBean).LoadToForm(form); 
                // In view mode the loaded form is left as it is. In other modes, OK mode marks the
                // freshly loaded record as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    // The code box is made non-editable when the record cannot be deleted, and
                    // editable when it can.
                    if (!iOperationProperty.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }


            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the "DORBEFEN_OperationProp" form type, so data events from other
        /// forms never reach the overrides above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
