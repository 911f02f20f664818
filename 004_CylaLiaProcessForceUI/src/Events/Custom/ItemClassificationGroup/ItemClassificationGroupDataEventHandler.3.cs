/*
 * Handles SAP Business One data events for the item classification group form by copying the
 * active form into a new item classification group object from UdoFactoryClass and answering
 * through SetBubbleEvent. Before add and before update, the object reads the form and then runs a
 * check that also writes back to it, and a false result passes its ErrorDescription on. Before
 * delete, it asks CanDelete. After a load, it reads the form and writes it straight back. The
 * handlers share no state and always work on whichever form is active, keeping it frozen while
 * they do.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Events are routed here only for the form type "DORBEFEN_ItemClasGrp", the same string
    /// HandleEvent checks.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Excluded from PostSharp logging, unlike the handlers below.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ItemClassificationGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Read outside the inner try, so if this lookup throws there is no form to
                // unfreeze and the exception reaches the outer catch.
                Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Inside the try, so the finally unfreezes the form even when freezing itself
                    // or any later step fails.
                    sapForm.Freeze(true);
                    IItemClassificationGroup data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (data as UIUDOBean).LoadFromForm(sapForm);
                    // LoadFromForm must run first so that the object holds the form's current
                    // values; a false return passes the object's ErrorDescription to
                    // SetBubbleEvent, and true passes true.
                    if (!(data as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                        SetBubbleEvent(false, data.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Errors inside the work are reported as a false bubble with the exception
                    // text instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen once
                    // Freeze(true) has been reached.
                    sapForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // Rethrows with the stack trace intact; only failures before the inner try arrive
                // here.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The body is empty, so this override adds nothing beyond the call logging from [Log].
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sapForm.Freeze(true);
                    IItemClassificationGroup data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (data as UIUDOBean).LoadFromForm(sapForm);
                    // Same sequence as the add handler, but with the update variant of the form
                    // check.
                    if (!(data as UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                        SetBubbleEvent(false, data.ErrorDescription);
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
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Created before the inner try, so a factory failure here is rethrown rather than
                // turned into a false bubble.
                IItemClassificationGroup data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                try
                {
                    sapForm.Freeze(true);
                    (data as UIUDOBean).LoadFromForm(sapForm);
                    // Only a refusal sets the bubble; when CanDelete returns true, SetBubbleEvent
                    // is not called.
                    if (!data.CanDelete())
                        SetBubbleEvent(false, data.ErrorDescription);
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
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sapForm.Freeze(true);
                    // Reads the loaded values and writes them back through LoadToForm, giving the
                    // object a chance to refresh the form after the record loads.
                    IItemClassificationGroup data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (data as UIUDOBean).LoadFromForm(sapForm);
                    (data as UIUDOBean).LoadToForm(sapForm);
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
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Case-sensitive comparison, so only the exact form type matches; a null
                // FormTypeEx throws, and the exception is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
