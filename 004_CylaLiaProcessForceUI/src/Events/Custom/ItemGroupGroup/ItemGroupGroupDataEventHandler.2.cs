/*
 * Handles data events (add, update, delete, load) for the DORBEFEN_ItemGrpGrp form by building an
 * IItemGroupGroup document through the UDO factory and moving data between it and the form via its
 * UIUDOBean side. The before-add, before-update and before-delete handlers read the form into the
 * document, run a check, and veto the event through SetBubbleEvent(false, message) when the check
 * fails or throws. The after-update and after-load handlers write document state back to the form.
 * Each handler freezes the form first and unfreezes it in a finally block, so the freeze is always
 * released.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.FormElements;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Subscribes this handler to data events of the DORBEFEN_ItemGrpGrp form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {

        public ItemGroupGroupDataEventHandler() : base() {}

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form instead of looking up businessObjectInfo.FormUID, so it
                // assumes the event's form is the one in focus.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Paired with Freeze(false) in the finally block, so the form is unfrozen even
                    // when loading or validation throws.
                    form.Freeze(true);
                    // The document is cast to UIUDOBean below; if the factory's object is not one,
                    // the cast gives null, the call throws NullReferenceException, and the catch
                    // turns that into a veto.
                    var document = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    // The form is read into the document first so that LoadToFormBeforeAdd checks
                    // the values the user entered; false vetoes the add with the document's
                    // ErrorDescription.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in loading or checking cancels the add with the exception text
                    // instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner try, such as fetching the active form or
                // Freeze(false) itself, reach this rethrow.
                throw;
            }
        }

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
        /// Same flow as the before-add handler, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, document.ErrorDescription);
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
                    form.Freeze(false);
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
                // Uses the event's FormUID rather than the active form. There is no inner catch,
                // so a failure here propagates to the caller after the form is unfrozen, and the
                // event is never vetoed.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (document as UIUDOBean).LoadToForm(form);

                    // LoadMode
                    try
                    {
                        // Item throws when no "Load" data source exists, so the catch creates it
                        // as a short number of length 5 and sets it again. The bare catch handles
                        // any exception from the first attempt this way.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so a factory failure propagates instead of
                // turning into a veto.
                var document = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                try
                {
                    form.Freeze(true);                    
                    (document as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, SetBubbleEvent is not called, so the delete is
                    // not blocked here.
                    if (!document.CanDelete())
                        SetBubbleEvent(false, document.ErrorDescription);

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
            catch (Exception ex)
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
                    // Reads the loaded form into the document and writes it back, refreshing the
                    // form from the document's view of the record.
                    var document = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Equals is case-sensitive; a null FormTypeEx throws NullReferenceException, which is
        /// rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_ItemGrpGrp are routed to this handler, matching the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
