/*
 * Handles SAP Business One form data events for one form type by passing them to an item group
 * group document created through a factory. Before add, update and delete, it reads the form into
 * a fresh document and runs that document's checks. When a check fails, it passes false and the
 * document's error text to SetBubbleEvent. After update and after load, it writes the document
 * back to the form; after update it also sets a "Load" user data source. Each handler freezes the
 * form while working and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
            : base()
        {

        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The active form is taken to be the one raising the event; only the after-update
                // handler looks the form up by its FormUID instead.
                Form formx = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freeze suspends redrawing while the form is read and written, and the
                    // finally block releases it even when an exception is thrown.
                    formx.Freeze(true);
                    
                    
                    // A new document is built for every event. Because of the "as" casts, an
                    // object of another type gives null, and the next call then throws into the
                    // catch below.
                    IItemGroupGroup l_ItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBJECT_ITEM_GROUP_GROUP) as IItemGroupGroup;

                    ((l_ItemGroupGroup as UIUDOBean)).LoadFromForm(formx);
                    // LoadFromForm must run first so the document holds the form's values. A false
                    // result from LoadToFormBeforeAdd means the document's ErrorDescription is
                    // reported.
                    if (!(l_ItemGroupGroup as UIUDOBean).LoadToFormBeforeAdd((formx)))
                        SetBubbleEvent(false, l_ItemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception eX)
                {
                    // Any exception raised while reading or checking is turned into a false bubble
                    // result carrying its message instead of propagating.
                    SetBubbleEvent(false, eX.Message);
                }
                finally
                {
                    formx.Freeze(false);
                }
            }
            catch (Exception ex)
            {

                // Only failures outside the inner try reach here, such as getting the active form
                // or unfreezing it, and they are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                
                
                
                Form formx = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    formx.Freeze(true);
                    IItemGroupGroup l_ItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBJECT_ITEM_GROUP_GROUP) as IItemGroupGroup;

                    ((l_ItemGroupGroup as UIUDOBean)).LoadFromForm(formx);
                    // Same read-then-check pattern as for add, using the update checks.
                    if (!(l_ItemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(formx))
                        SetBubbleEvent(false, l_ItemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception eX)
                {
                    SetBubbleEvent(false, eX.Message);
                }
                finally
                {
                    formx.Freeze(false);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                
                
                
                // The form is found by the FormUID in the event info rather than by taking the
                // active form.
                Form l_Form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    l_Form.Freeze(true);
                    IItemGroupGroup l_ItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBJECT_ITEM_GROUP_GROUP) as IItemGroupGroup;

                    ((l_ItemGroupGroup as UIUDOBean)).LoadToForm((l_Form));
                    try
                    {
                        // Item throws when no "Load" data source exists. The catch then adds one
                        // as a short number of length 5 and sets the value there.
                        l_Form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        l_Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        l_Form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // This handler has no inner catch, so an exception skips SetBubbleEvent and is
                    // rethrown by the outer catch.
                    l_Form.Freeze(false);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }



        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                
                
                
                Form formx = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a failure here is rethrown
                // instead of being reported through SetBubbleEvent.
                IItemGroupGroup l_ItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBJECT_ITEM_GROUP_GROUP) as IItemGroupGroup;
                try
                {
                    formx.Freeze(true);
                    
                    ((l_ItemGroupGroup as UIUDOBean)).LoadFromForm((formx));
                    // SetBubbleEvent is called only when CanDelete fails; on success the handler
                    // leaves the bubble result untouched.
                    if (!l_ItemGroupGroup.CanDelete())
                        SetBubbleEvent(false, l_ItemGroupGroup.ErrorDescription);
                }

                catch (Exception eX)
                {
                    SetBubbleEvent(false, eX.Message);
                }
                finally
                {
                    formx.Freeze(false);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }


        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                
                
                
                Form formx = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    formx.Freeze(true);
                    // Reading the form and then writing the same document back lets LoadToForm
                    // fill the form from the loaded values.
                    IItemGroupGroup l_ItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBJECT_ITEM_GROUP_GROUP) as IItemGroupGroup;
                    ((l_ItemGroupGroup as UIUDOBean)).LoadFromForm((formx));
                    ((l_ItemGroupGroup as UIUDOBean)).LoadToForm(formx);
                }
                catch (Exception eX)
                {
                    SetBubbleEvent(false, eX.Message);
                }
                finally
                {
                    formx.Freeze(false);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            // Events are handled only when the form type is exactly "DORBEFEN_ItemGrpGrp"; the
            // comparison is case-sensitive.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp"));
        }
    }
}
