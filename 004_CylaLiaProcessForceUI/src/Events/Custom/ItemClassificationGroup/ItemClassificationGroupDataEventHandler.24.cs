/*
 * Checks Item Classification Group forms in the SAP Business One UI before add, update and delete,
 * and refreshes them after load. Each handler reads the active form, builds a fresh document from
 * the factory, fills it from the form and asks it to validate or write back. Handlers report
 * failure through SetBubbleEvent. The form stays frozen while this runs and is unfrozen in a
 * finally block. HandleEvent filters incoming events by form type.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
             : base()
        {
        }

        /// <summary>
        /// The form is read before the inner try, so an error there skips Freeze and goes to the
        /// outer catch, which rethrows it unchanged. If the factory returns something that is not
        /// an IItemClassificationGroup, the as casts give null and the next call throws, which the
        /// inner catch turns into SetBubbleEvent(false, message).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returns false when the document rejects the data and
                    // leaves its reason in ErrorDescription. The early return still runs the
                    // finally block, so the form is unfrozen.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }

                    SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empty try/catch: nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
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
        /// Same flow as OnFormDataAddBefore, except that validation goes through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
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
        /// Unlike add and update, the document is created outside the inner try. A factory
        /// exception here is rethrown instead of passed to SetBubbleEvent. SetBubbleEvent is called
        /// only when CanDelete fails or an exception occurs; success leaves it untouched.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the document from the form and then writes it back with LoadToForm, so the
        /// document can adjust the displayed values after a record loads.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Equals is a case-sensitive ordinal comparison. A null FormTypeEx would throw, and the
        /// catch rethrows it.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemClasGrp reach the handlers above; the
                // string must match the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
