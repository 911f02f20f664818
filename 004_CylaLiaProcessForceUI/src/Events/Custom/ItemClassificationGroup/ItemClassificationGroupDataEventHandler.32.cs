/*
 * Validates add, update and delete of item classification group records on forms of type
 * "DORBEFEN_ItemClasGrp", and refreshes the form after a record loads. Each handler takes the
 * active form and freezes it. It builds a fresh document through UdoFactoryClass and copies the
 * form's values into it with LoadFromForm, then asks that document to validate or to write back to
 * the form. It unfreezes the form in a finally block. Nothing is kept between calls, since every
 * handler creates its own document.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// This form type is the same literal that HandleEvent compares, so the two must be changed
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {
        }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read when the event fires, so the handler acts on whichever form is
                // active at that moment.
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freeze(true) is paired with Freeze(false) in the finally block, so the form
                    // is unfrozen even when loading or validation throws.
                    sapForm.Freeze(true);
                    // The `as` cast yields null if the factory returns another type; the next call
                    // would then throw, and the catch below reports that exception.
                    var itemClassificationGroup =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    ((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadFromForm(sapForm);

                    // A false result passes the document's ErrorDescription to SetBubbleEvent;
                    // success sets true explicitly.
                    if (!((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // An exception from the factory, loading or validation is reported through
                    // SetBubbleEvent with its message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only exceptions raised outside the inner try reach this catch, such as reading
                // ActiveForm or a failing Freeze(false), and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sapForm.Freeze(true);
                    var itemClassificationGroup =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    ((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadFromForm(sapForm);

                    // This mirrors the add path but validates with LoadToFormBeforeUpdate.
                    if (!((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (System.Exception)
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
                var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Here the document is created before the inner try, so a factory exception
                // propagates through the outer rethrow instead of being reported through
                // SetBubbleEvent.
                var itemClassificationGroup =
                    UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                try
                {
                    sapForm.Freeze(true);
                    ((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadFromForm(sapForm);

                    // Only a refused delete calls SetBubbleEvent. When CanDelete returns true, the
                    // bubble state is left untouched, unlike add and update, which set true.
                    if (!itemClassificationGroup.CanDelete())
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (System.Exception)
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
                    // After a load, the document is filled from the form and then written back
                    // with LoadToForm. No result is checked, so only an exception reports failure.
                    var itemClassificationGroup =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    ((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadFromForm(sapForm);
                    ((IItemClassificationGroup) itemClassificationGroup as UIUDOBean).LoadToForm(sapForm);

                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // FormTypeEx must not be null, because calling Equals on null throws and the
                // exception is rethrown.
                return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp"));
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
