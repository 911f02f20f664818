/*
 * Checks and refreshes the item classification group form around its data events. Before add and
 * update, it reads the active form into a new UDOItemClasGrp_PF document object, lets that object
 * check the data and write back to the form, and reports the result through SetBubbleEvent. Before
 * delete, it asks the object whether deletion is allowed. After load, it reads the form and writes
 * the object back into it. Each handler that touches the form freezes it, unfreezes it in a
 * finally block, and turns any exception in between into SetBubbleEvent(false) with the exception
 * message.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// HandleEvent compares FormTypeEx with this same string, so changing one without the other
    /// makes the two disagree.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributePriority = 1)]
        public ItemClassificationGroupDataEventHandler()
        {
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A fresh object is built on every event, and nothing is kept between calls.
                    // If the factory's result does not implement IItemClassificationGroup, the
                    // cast yields null and the next line throws. The catch below reports that
                    // exception's message.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDOItemClasGrp_PF) as IItemClassificationGroup;
                    udo.LoadFromForm(form);

                    // The object is filled from the form before this check, so the check sees the
                    // current form values.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        // On a failed check, the object's ErrorDescription becomes the message.
                        // The return skips the success call below, and the finally block still
                        // unfreezes the form.
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch(Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // This runs on success, on the early return and after a caught exception.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Exceptions from outside the inner try, or from its catch or finally blocks, are
                // rethrown with their original stack.
                throw;
            }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an add, because the try block is empty.
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {

            }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDOItemClasGrp_PF) as IItemClassificationGroup;
                    udo.LoadFromForm(form);

                    // This follows the same sequence as the add handler, except that the object
                    // runs its pre-update check.
                    if (!udo.LoadToFormBeforeUpdate(form))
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an update either.
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {

            }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike the add and update handlers, the object is created before the inner try.
                // A factory exception therefore skips the freeze and goes to the outer rethrow.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDOItemClasGrp_PF) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    // When deletion is allowed nothing is reported here. The add and update
                    // handlers, by contrast, call SetBubbleEvent(true).
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false,ex.Message);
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

        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDOItemClasGrp_PF) as IItemClassificationGroup;
                    udo.LoadFromForm(form);
                    // The object is filled from the loaded form and written back to it. Only
                    // failures are reported.
                    udo.LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log(AttributePriority = 1)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other form type returns
                // false. A null FormTypeEx throws, and the catch below rethrows it.
                var handle = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
                return handle;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
