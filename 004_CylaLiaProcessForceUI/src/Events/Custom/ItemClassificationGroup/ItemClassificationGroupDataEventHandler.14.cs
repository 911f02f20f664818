/*
 * Checks and prepares item classification group data on the active form around the add, update,
 * delete and load events of one form type. Each handler freezes the active form, creates an empty
 * business object from the factory and fills it from the form. It then runs one check or
 * write-back and reports the result through SetBubbleEvent, and a finally block unfreezes the
 * form. HandleEvent limits this to forms whose FormTypeEx matches the registered type. Errors
 * inside the frozen section become messages, and errors raised before it are rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using PostSharp.Patterns.Diagnostics;
using System;
using SAP = CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Registers this handler for data events of the form type DORBEFEN_ItemClasGrp, the same type
    /// that HandleEvent tests.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public ItemClassificationGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors raised before the inner try, such as while getting the active form, reach the
            // outer catch and are rethrown unchanged.
            try
            {
                var app = SAP.ConnectionHolder.Application;
                var activeUIForm = app.Forms.ActiveForm;
                try
                {
                    // The freeze covers reading and writing the form, and the finally block
                    // unfreezes it even when loading or checking throws.
                    activeUIForm.Freeze(true);

                    // The document is created with an empty key and is filled only from the form;
                    // if the factory result is not an IItemClassificationGroup, the cast yields
                    // null and the exception that follows is reported by the catch below.
                    var businessObject =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ioItemClasGrp) as IItemClassificationGroup;
                    (businessObject as UIUDOBean).LoadFromForm(activeUIForm);

                    // On false, the object's ErrorDescription goes to SetBubbleEvent with false;
                    // on true, SetBubbleEvent gets true.
                    if (!(businessObject as UIUDOBean).LoadToFormBeforeAdd(activeUIForm))
                    {
                        this.SetBubbleEvent(false, businessObject.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from creating, loading or checking becomes a false result
                    // carrying its message, so it does not propagate from this handler.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeUIForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The after-add and after-update handlers do nothing.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var app = SAP.ConnectionHolder.Application;
                var activeUIForm = app.Forms.ActiveForm;
                try
                {
                    activeUIForm.Freeze(true);

                    var businessObject =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ioItemClasGrp) as IItemClassificationGroup;
                    (businessObject as UIUDOBean).LoadFromForm(activeUIForm);

                    // This follows the add path but calls LoadToFormBeforeUpdate, so the update
                    // check and the add check can differ.
                    if (!(businessObject as UIUDOBean).LoadToFormBeforeUpdate(activeUIForm))
                    {
                        this.SetBubbleEvent(false, businessObject.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeUIForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var app = SAP.ConnectionHolder.Application;
                var activeUIForm = app.Forms.ActiveForm;
                // Unlike in the other handlers, the object is created outside the inner try, so a
                // factory failure goes to the outer catch and is rethrown instead of being
                // reported.
                var businessObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ioItemClasGrp) as IItemClassificationGroup;

                try
                {
                    activeUIForm.Freeze(true);
                    (businessObject as UIUDOBean).LoadFromForm(activeUIForm);

                    // Only a failed CanDelete calls SetBubbleEvent; when the check passes,
                    // SetBubbleEvent is not called.
                    if (!businessObject.CanDelete())
                    {
                        this.SetBubbleEvent(false, businessObject.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeUIForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var app = SAP.ConnectionHolder.Application;
                var activeUIForm = app.Forms.ActiveForm;
                try
                {
                    activeUIForm.Freeze(true);

                    // After a load, the object is read from the form and then written straight
                    // back, so whatever LoadToForm sets is applied to the form after each load.
                    var businessObject =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ioItemClasGrp) as IItemClassificationGroup;
                    (businessObject as UIUDOBean).LoadFromForm(activeUIForm);
                    (businessObject as UIUDOBean).LoadToForm(activeUIForm);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeUIForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares ordinally and is case-sensitive, so a form type that differs
            // only in case is not handled; a null FormTypeEx throws here.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp"));
        }
    }
}
