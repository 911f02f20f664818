/*
 * Runs business-object data events for the DORBEFEN_ItemTxtGrp form, creating a new
 * item-text-group document from the factory on each event and moving data between it and the form.
 * Before add and update, the form's values are loaded into the document, and the document's own
 * check decides through SetBubbleEvent whether the action goes ahead. Before delete, CanDelete
 * decides instead. After load and after update, the document writes back to the form, and after
 * update a "Load" user data source is also set to "4". Each handler freezes the form while it
 * works and unfreezes it in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the currently active form, not the form named by
                // businessObjectInfo.FormUID as OnFormDataUpdateAfter does.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A new document is built for each event, so no state carries over between
                    // events; if the cast yields null, the next line throws and the catch cancels
                    // the add.
                    IItemTextGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITMPNT_PF_O) as IItemTextGroup;
                    (group as UIUDOBean).LoadFromForm(form);
                    // On failure the message shown is the document's ErrorDescription; success
                    // explicitly lets the event continue.
                    if (!(group as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, group.ErrorDescription);
                    else SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    // Any exception from loading or checking cancels the add and reports the
                    // exception text.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when an exception
                    // occurs.
                    form.Freeze(false);
                }
            }
            catch  { throw; }
        }

        /// <summary>
        /// Nothing runs after an add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) 
        {
            try
            {
            }
            catch { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITMPNT_PF_O) as IItemTextGroup;
                    (group as UIUDOBean).LoadFromForm(form);                    
                    // Same flow as the add check, but uses the document's before-update check.
                    if (!(group as UIUDOBean).LoadToFormBeforeUpdate(form)) SetBubbleEvent(false, group.ErrorDescription);    
                    else SetBubbleEvent(true);                    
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
            catch { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Resolves the form from the event's FormUID rather than from the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // This handler has no catch, so exceptions here reach the caller instead of
                    // becoming a SetBubbleEvent message.
                    form.Freeze(true);
                    var group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITMPNT_PF_O) as IItemTextGroup;
                    (group as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when "Load" does not exist yet; the catch then creates it as
                        // a short number of size 5 and sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally { form.Freeze(false); }    
            }
            catch { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so a factory failure is rethrown rather than
                // cancelling the delete with a message.
                IItemTextGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITMPNT_PF_O) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (group as UIUDOBean).LoadFromForm(form);
                    // On success no SetBubbleEvent call is made, so the delete goes ahead
                    // unchanged.
                    if (!group.CanDelete()) SetBubbleEvent(false, group.ErrorDescription);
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
            catch  { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Reads the loaded record from the form into the document, then writes the
                    // document back so it can fill the form.
                    form.Freeze(true);
                    IItemTextGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITMPNT_PF_O) as IItemTextGroup;
                    (group as UIUDOBean).LoadFromForm(form);
                    (group as UIUDOBean).LoadToForm(form);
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
            catch  { throw; }
        }

        /// <summary>
        /// Returns false for any other form type; a null FormTypeEx throws and is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemTxtGrp reach the handlers in this
                // class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch  { throw; }
        }
    }    
}
