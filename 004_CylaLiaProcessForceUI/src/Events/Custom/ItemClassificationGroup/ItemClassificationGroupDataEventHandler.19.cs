/*
 * Validates and refreshes the item classification group form around its add, update, delete and
 * load events. Each active handler takes the active form, freezes it, builds a fresh
 * classification group document from the factory and fills it from the form with LoadFromForm
 * before doing anything else. Before add and update, the document's check decides whether the
 * event goes on; if it fails, the document's error text is passed to SetBubbleEvent. Before
 * delete, CanDelete decides the same way, and after load the document writes its values back to
 * the form. The form is always unfrozen in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The attribute id and the string compared in HandleEvent must stay identical, or the handler
    /// is registered for one form type but filters out its events.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo, so the handler relies on the event's form being the active
                // one.
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freezing stops redraws while the document reads and writes form values; the
                    // finally block below unfreezes the form even when an exception was caught.
                    sapForm.Freeze(true);

                    // A new document is made for every event, so no values carry over between
                    // events.
                    IItemClassificationGroup classificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TransItemIClassificationGroup) as IItemClassificationGroup;
                    (classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);

                    // LoadFromForm must run first so the document holds the form's current values
                    // before LoadToFormBeforeAdd works on them; a false result cancels the add.
                    if (!(classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    {
                        SetBubbleEvent(false, classificationGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during loading or checking cancels the event and shows its
                    // message instead of leaving the handler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the inner try, such as getting the active form or unfreezing
                // it, reach here, and `throw;` rethrows them with their stack trace.
                throw;
            }
        }

        /// <summary>
        /// Does no work after an add; any exception would be rethrown unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add check, but asks LoadToFormBeforeUpdate to approve the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    sapForm.Freeze(true);

                    IItemClassificationGroup classificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TransItemIClassificationGroup) as IItemClassificationGroup;
                    (classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);

                    if (!(classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                    {
                        SetBubbleEvent(false, classificationGroup.ErrorDescription);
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
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and update, SetBubbleEvent is called only to cancel; an allowed delete makes
        /// no call.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory error is rethrown by
                // the outer catch instead of cancelling the delete.
                var classificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TransItemIClassificationGroup) as IItemClassificationGroup;

                try
                {
                    sapForm.Freeze(true);
                    (classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);

                    if (!classificationGroup.CanDelete())
                    {
                        SetBubbleEvent(false, classificationGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    sapForm.Freeze(true);

                    IItemClassificationGroup classificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TransItemIClassificationGroup) as IItemClassificationGroup;
                    (classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
                    (classificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(sapForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemClasGrp" are handled; the
            // comparison is case-sensitive and must match the EnableEvent id above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
