/*
 * Handles data events for the DORBEFEN_ItemGrpGrp form by building an item group group document
 * through the UDO factory, filling it from the form, and letting it validate or rewrite the form.
 * Before add, update and delete, the document's result decides whether the event bubbles on; a
 * false result passes the document's ErrorDescription to SetBubbleEvent, and a caught exception
 * passes its message the same way. After update and after load, the document is read from the form
 * and written back into it. Each handler that touches the form freezes it and unfreezes it in a
 * finally block. HandleEvent limits handling to this form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using BoDataType = CylaLia.Core.UI.Events.BoDataType;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_ItemGrpGrp form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record before it is saved, cancelling the add when LoadToFormBeforeAdd
        /// returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form, unlike OnFormDataUpdateAfter, which looks the form up by
                // the event's FormUID.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The finally block unfreezes the form even when loading or validation throws.
                    form.Freeze(true);
                    // A new document is created for every event, so no document state carries over
                    // between events.
                    IItemGroupGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)Document).LoadFromForm(form);
                    if (!((UIUDOBean)Document).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, Document.ErrorDescription);
                    }
                    else
                    {
                        // Bubbling is set to true explicitly, so the add proceeds.
                        this.SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from creating, loading or validating the document cancels the
                    // add and shows its message instead of propagating.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Rethrows unchanged; only failures outside the inner try, such as reading the
                // active form, reach here.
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
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroupGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)Document).LoadFromForm(form);
                    if (!((UIUDOBean)Document).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, Document.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
                // The form is found by the FormUID carried in the event rather than by the active
                // form.
                Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);
                    IItemGroupGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)Document).LoadFromForm(form);
                    ((UIUDOBean)Document).LoadToForm(form);
                    // Item throws when the Load data source is not on the form yet; the catch then
                    // adds it as a short number with size 5 and sets it.
                    try
                    {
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
                    // This handler has no inner catch, so an exception is rethrown by the outer
                    // catch instead of cancelling the event.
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a failure here is rethrown
                // rather than turned into a cancelled delete.
                IItemGroupGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)Document).LoadFromForm(form);
                    // When CanDelete returns true, SetBubbleEvent is not called, so the delete
                    // goes ahead on whatever bubbling state is already set.
                    if (!Document.CanDelete())
                    {
                        this.SetBubbleEvent(false, Document.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// After a record loads, the form is read into the document and the document writes its
        /// values back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    IItemGroupGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)Document).LoadFromForm(form);
                    ((UIUDOBean)Document).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// string.Equals compares ordinally and case-sensitively, so FormTypeEx must match the form
        /// type exactly.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemGrpGrp reach the handlers above,
                // matching the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
