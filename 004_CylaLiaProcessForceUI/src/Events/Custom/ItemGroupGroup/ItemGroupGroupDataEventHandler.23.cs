/*
 * Checks and refreshes the data of forms of type "DORBEFEN_ItemGrpGrp" around SAP Business One UI
 * data events. Each handler creates a new item group group document from UdoFactoryClass and loads
 * it from the form. The document then either decides whether an add, update or delete may go
 * ahead, or writes its state back to the form. Refusals go through SetBubbleEvent, carrying the
 * document's ErrorDescription or the exception message. Each handler freezes the form while it
 * works and unfreezes it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The active form is taken to be the form raising the event; HandleEvent limits
                // handling to forms of type "DORBEFEN_ItemGrpGrp".
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // The document starts from an empty key and is filled by LoadFromForm. A false
                    // result from LoadToFormBeforeAdd cancels the add with the document's own
                    // error text.
                    var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_ItemGrpGrp) as IItemGroupGroup;
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(form)){
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
                    } else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    // An exception while loading or checking cancels the add, with its message as
                    // the error text, instead of propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Runs whether the check passes, fails or throws, so the form is unfrozen
                    // after every attempt that froze it.
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // Only failures outside the inner try reach this point and are rethrown with their
                // original stack, such as reading the active form or unfreezing it.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_ItemGrpGrp) as IItemGroupGroup;
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    
                    // Mirrors the add check, but LoadToFormBeforeUpdate decides whether the update
                    // may proceed.
                    if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(form)){
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
                    } else 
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
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, the form is found by the event's FormUID rather than
                // taken as the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                // There is no catch here, so any failure is rethrown by the outer catch rather
                // than turned into a bubble event.
                try
                {
                    form.Freeze(true);
                    var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_ItemGrpGrp) as IItemGroupGroup;
                    (itemGroup as UIUDOBean).LoadToForm(form);

                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then adds it as a short number of size 5 and sets it, so the first update
                    // creates the source and later updates overwrite it with "4".
                    try {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    } catch {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // instead of cancelling the event.
                var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_ItemGrpGrp) as IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, no bubble state is set; only a refusal or an
                    // exception cancels the delete.
                    if (!itemGroup.CanDelete())
                    {
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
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
            catch (System.Exception e)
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
                    var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_ItemGrpGrp) as IItemGroupGroup;
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    (itemGroup as UIUDOBean).LoadToForm(form);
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
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // string.Equals compares ordinally and case-sensitively; a null FormTypeEx throws
                // and is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
