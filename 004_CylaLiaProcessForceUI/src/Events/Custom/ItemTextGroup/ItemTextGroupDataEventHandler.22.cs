/*
 * Handles SAP Business One data events for a single form type, building an item text group
 * document through UdoFactoryClass and running it against the form. Before add, update and delete,
 * the document reads the form, and a failed check passes false with a message to SetBubbleEvent;
 * after update and load, it writes values back into the form. HandleEvent limits the handlers to
 * forms whose FormTypeEx matches. Each handler freezes the form while it works and unfreezes it in
 * a finally block, and outer catch blocks rethrow unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CC = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [ LoggingAspect ]
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() : base(){ }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo.FormUID.
                var form = CC.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document is created with an empty string as its first argument, then
                    // filled from the form's current fields.
                    IItemTextGroup dok = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                    (dok as UIUDOBean).LoadFromForm(form);
                    // On false, the document's ErrorDescription becomes the message passed with
                    // false.
                    if (!(dok as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, dok.ErrorDescription);
                        return;
                    }
                    // Success is reported explicitly with true.
                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The finally block unfreezes the form on the early return and on a caught
                    // exception alike.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CC.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemTextGroup dok = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                    (dok as UIUDOBean).LoadFromForm(form);
                    if (!(dok as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, dok.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
                // This handler looks the form up by the event's FormUID rather than using the
                // active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    IItemTextGroup dok = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                    (dok as UIUDOBean).LoadToForm(form);

                    // Item throws when the "Load" user data source does not exist yet, so the
                    // catch path creates it on first use and then sets the same value.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // The source is created as a short number of size 5 and then given the
                        // value "4".
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // This handler has no inner catch, so an exception from loading reaches the
                    // outer catch and is rethrown instead of being reported through
                    // SetBubbleEvent.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CC.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than reported with false.
                IItemTextGroup dok = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (dok as UIUDOBean).LoadFromForm(form);
                    // Only the refusal path calls SetBubbleEvent; a permitted delete makes no call
                    // here.
                    if (!dok.CanDelete())
                    {
                        SetBubbleEvent(false, dok.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CC.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document reads the form and then writes its values back into the same
                    // form.
                    IItemTextGroup dok = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                    (dok as UIUDOBean).LoadFromForm(form);
                    (dok as UIUDOBean).LoadToForm(form);
                }
                catch(System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is an ordinal, case-sensitive comparison, so only an exact FormTypeEx match
            // returns true; a null FormTypeEx would throw here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
