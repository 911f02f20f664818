/*
 * Handles SAP Business One data events for the item classification group form. Before add and
 * update, it creates a document from the factory, fills it from the active form and lets that
 * document's check decide, through SetBubbleEvent, whether the event goes on. Before delete, it
 * asks the document's CanDelete. After load, it reads the form into the document and writes it
 * back. HandleEvent passes only events whose FormTypeEx matches this form. Each handler freezes
 * the active form while it works, unfreezes it in finally, and turns an exception from the inner
 * block into SetBubbleEvent(false, message).
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UDO;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Interfaces.Business;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{

    /// <summary>
    /// This string matches the one HandleEvent compares against, so a change to either must be made
    /// to both.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Validates the group before it is added and blocks the add if validation fails.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);

                    // The as casts give null if the factory returns some other type, and the next
                    // line would then throw into the catch below, blocking the add with that
                    // message.
                    var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(activeForm);
                    // The document is read from the form first, so the check runs on what the user
                    // entered. A false result carries its reason in ErrorDescription.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on success, failure or exception, so the form is never left frozen.
                    activeForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // The inner catch takes every exception from the work itself, so only failures
                // outside it, such as reading ActiveForm or unfreezing, reach here, and they are
                // rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the add handler, except that the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);

                    var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(activeForm);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Blocks the delete when the document reports that it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the form is frozen and outside the inner try, so
                // a factory failure is rethrown at the outer catch instead of being reported
                // through SetBubbleEvent.
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;

                try
                {
                    activeForm.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(activeForm);
                    // When CanDelete is true, no SetBubbleEvent call is made, so the bubble state
                    // is left as it was.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form's data goes through the document and back to the form,
        /// which lets the document rewrite what is shown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(activeForm);
                    (document as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the exact form type string, so every handler above runs only for
        /// that form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only data events from forms whose FormTypeEx is exactly "DORBEFEN_ItemClasGrp"
                // reach the handlers below; the comparison is case-sensitive, and a null
                // FormTypeEx would throw here.
                var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
