/*
 * Guards add, update and delete of operation property records on forms of type
 * DORBEFEN_OperationProp, and adjusts the form after a record loads. Each handler gets a new
 * operation property document from the factory and fills it from the form with LoadFromForm. In
 * the before-handlers, the document's verdict becomes the bubble-event flag, so false cancels the
 * pending action. Exceptions raised during the check also cancel it, with the message shown on the
 * status bar or passed through SetBubbleEvent. HandleEvent limits all of this to the one form
 * type.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI
{
    namespace Events.Custom.OperationProperty
    {
        /// <summary>
        /// Carries the same form type string that HandleEvent compares against.
        /// </summary>
        [EnableEvent("DORBEFEN_OperationProp")]
        class OperationPropertyDataEventHandler : ApplicationDataEvent
        {

            public OperationPropertyDataEventHandler()
            {
            }

            /// <summary>
            /// The boolean returned by LoadToFormBeforeAdd becomes the bubble-event flag, so a
            /// false result stops the add before it is saved.
            /// </summary>
            public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    // A new document is created for every event with an empty first argument, so
                    // no document state carries over between events.
                    IOperationProperty opo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OT_Opr) as IOperationProperty;
                    (opo as API.Core.UIUDOBean).LoadFromForm(form);
                    try
                    {
                        SetBubbleEvent((opo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                    }
                    catch (Exception e)
                    {
                        // An exception from the check blocks the add and shows a status-bar message.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message),
                            SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
            public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
            }

            /// <summary>
            /// Mirrors the add path, but calls LoadToFormBeforeUpdate and reports failures under
            /// the update error key.
            /// </summary>
            public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    IOperationProperty opo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OT_Opr) as IOperationProperty;
                    (opo as API.Core.UIUDOBean).LoadFromForm(form);
                    try
                    {
                        SetBubbleEvent((opo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                    }
                    catch (Exception e)
                    {
                        // As with add, an exception here blocks the update and reports to the
                        // status bar.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), 
                            SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }

                }
                catch(Exception)
                {
                    throw;
                }
            }
            public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
            }

            /// <summary>
            /// Vetoes the delete when the document filled from the form reports CanDelete as false,
            /// and passes its ErrorDescription as the message. An exception while loading or
            /// checking also vetoes, with the exception text.
            /// </summary>
            public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    // Reads the application's active form rather than
                    // businessObjectInfo.CurrentForm, which the other handlers use.
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    IOperationProperty opr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OT_Opr);
                    try
                    {
                        // The form stays frozen while its values are read, and the finally block
                        // unfreezes it whether the check passes, fails or throws.
                        form.Freeze(true);
                        (opr as API.Core.UIUDOBean).LoadFromForm(form);
                        if(!opr.CanDelete())
                        {
                            SetBubbleEvent(false, opr.ErrorDescription);
                        }
                    }
                    catch (Exception e)
                    {
                        SetBubbleEvent(false, e.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// After a record loads, the document is read from the form and written back with
            /// LoadToForm, then the form mode and the code field's editability are set.
            /// </summary>
            public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    IOperationProperty opo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OT_Opr) as IOperationProperty;
                    (opo as API.Core.UIUDOBean).LoadFromForm(form);
                    (opo as API.Core.UIUDOBean).LoadToForm(form);

                    // View mode is left as it is; any other mode is switched to OK mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        // When the record cannot be deleted, oprCodBox is made non-editable for
                        // the mode mask passed as 1; otherwise it is made editable for that mask.
                        if (!opo.CanDelete())
                        {
                            form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1,SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        }
                        else
                        {
                            form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }

            /// <summary>
            /// Only events whose FormTypeEx exactly equals DORBEFEN_OperationProp are handled,
            /// using case-sensitive string equality.
            /// </summary>
            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            }
        }
    }
}
