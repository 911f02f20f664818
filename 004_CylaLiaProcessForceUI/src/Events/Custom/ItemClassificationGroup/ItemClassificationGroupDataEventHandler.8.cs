/*
 * Handles data events on forms whose type is "DORBEFEN_ItemClasGrp", using a fresh item
 * classification group object from the factory for each event. Before add or update, the object is
 * filled from the active form and asked to check and write the data back, and a false result
 * cancels the event with the object's error description. Before delete, the object is filled the
 * same way and asked whether it can be deleted. After load, it is filled from the form and written
 * back to it. Each handler freezes the form while it works, and turns exceptions from that work
 * into a cancelled event carrying the exception message.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() 
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemClassificationGroup udo;

            try
            {
                // The form comes from the application's active form, not from businessObjectInfo,
                // so this relies on the active form being the one that raised the event.
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suspends redrawing while the object reads and writes many fields,
                    // and the finally block unfreezes the form on every exit path, including the
                    // early return.
                    form.Freeze(true);
                    udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // The result of this call alone decides whether the add goes ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        // Returning here skips SetBubbleEvent(true), so the refusal set just above
                        // stays in force.
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception in the factory, load or check cancels the add, and its message
                    // is shown instead of an error description.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Only failures outside the inner block, such as reading ActiveForm or the freeze
                // calls, reach this point, and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemClassificationGroup udo;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Same flow as the add handler, but the update-specific check decides whether
                    // the update goes ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike the add and update handlers, the object is created outside the inner try,
                // so a factory failure here is rethrown rather than turned into a cancelled event.
                IItemClassificationGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Only a refusal sets the bubble state, so an allowed delete leaves the event
                    // as it was.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only this form type reaches the
            // handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
