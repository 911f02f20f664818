/*
 * Checks item classification group forms around their data events. Before an add, update or
 * delete, it builds a document from the active form and checks it; if the check fails, the event
 * is cancelled with the document's error text. After a load, it rebuilds the document and writes
 * it back to the form. Each handler freezes the form while it works and unfreezes it in a finally
 * block. HandleEvent keeps processing to forms whose FormTypeEx matches the EnableEvent value.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;



namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Only forms of type DORBEFEN_ItemClasGrp raise these events; HandleEvent repeats the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    // A new document is created for each event and filled from the form's current
                    // values, so no state carries over between events.
                    IItemClassificationGroup doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup);
                    doc.LoadFromForm(frm);
                    // The boolean from LoadToFormBeforeAdd decides whether the add goes ahead.
                    // False blocks it and passes ErrorDescription as the message.
                    if (!doc.LoadToFormBeforeAdd(frm))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the factory or LoadFromForm, blocks the
                    // add and passes on the exception message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when an exception
                    // cancels the event.
                    frm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    IItemClassificationGroup doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup);
                    doc.LoadFromForm(frm);
                    // This mirrors the add path but uses the update check.
                    if (!doc.LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the try block, so an exception from the factory
                // is not turned into a SetBubbleEvent call here.
                var doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup);
                try
                {
                    frm.Freeze(true);
                    doc.LoadFromForm(frm);
                    // Only a failed CanDelete or an exception sets the bubble flag in this
                    // handler. A passing check makes no SetBubbleEvent call.
                    if (!doc.CanDelete())
                        SetBubbleEvent(false, doc.ErrorDescription);

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    {
                        var doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup);
                        doc.LoadFromForm(frm);
                        // The record that was just loaded is read from the form and then written
                        // back through LoadToForm.
                        doc.LoadToForm(frm);
                    }
                }
                catch (Exception ex)
                {
                    // The load has already happened, so this call passes on the exception message
                    // after the fact.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is ordinal and case-sensitive, so the form type must match
            // exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
