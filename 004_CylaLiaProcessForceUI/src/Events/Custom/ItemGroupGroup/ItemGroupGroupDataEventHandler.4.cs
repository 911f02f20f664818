/*
 * Runs the add, update, delete and load data events of the DORBEFEN_ItemGrpGrp form through an
 * ItemGroupGroup document. Each handler creates a new document from UdoFactoryClass, so no state
 * is shared between calls. Before-events copy the form into the document, run a check, and pass
 * the outcome to SetBubbleEvent with the document's ErrorDescription or an exception message.
 * After-events write document data back into the form. The form is frozen while this runs and
 * unfrozen in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {

        }
        /// <summary>
        /// Copies the form into a new document and runs LoadToFormBeforeAdd. A false result blocks
        /// the add with the document's ErrorDescription. Any exception also blocks it, with the
        /// exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This uses the active form, not businessObjectInfo.FormUID, so the form raising
                // the event must be the active one.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // If the factory result is not an IItemGroupGroup or UIUDOBean, the as-casts
                    // give null. The next call then throws, and the catch below reports that
                    // exception through SetBubbleEvent.
                    var document = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(document as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading or
                    // checking throws.
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Nothing runs after an add, so a successful add needs no further handling here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This follows the same steps as the before-add handler, but checks with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(document as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// After an update, a new document writes its data into the form, and the "Load" user data
        /// source is set to "4". There is no catch for Exception here, so any error reaches the
        /// caller after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is found by the event's FormUID, not by taking the active form.
                var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    ((UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup) as API.Core.UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when "Load" does not exist yet. The catch then adds it as a
                        // short number of size 5 and sets the value again, so the first update on
                        // a form creates the source.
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
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// SetBubbleEvent is called only when CanDelete returns false or an exception occurs.
        /// Otherwise the delete goes ahead under the base class's default.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory exception is not
                // reported through SetBubbleEvent. It goes to the outer catch and is rethrown.
                var document = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                try
                {
                    form.Freeze(true);
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!document.CanDelete())
                        SetBubbleEvent(false, document.ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, its form values pass through a new document and are written back
        /// with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    form.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (ItemGroupGroup as API.Core.UIUDOBean).LoadFromForm(form);
                    (ItemGroupGroup as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// If FormTypeEx is null, Equals throws, and the bare catch passes that exception on to the
        /// caller.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Only forms of type DORBEFEN_ItemGrpGrp are routed to this handler; the comparison
                // is case-sensitive, so the type string must match the EnableEvent attribute
                // exactly.
                var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
                return result;
            }
            catch
            {
                throw;
            }
        }
    }
}
