/*
 * Handles SAP Business One form data events for the item classification form. Before add and
 * update, it builds an item classification document from the active form, and the document's
 * boolean result decides whether the event bubbles. Before delete, it cancels the event when the
 * document reports it cannot be deleted. After load and update, it writes document data back to
 * the form. Each handler freezes the form while working and unfreezes it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemClassification;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_ItemClass")]
    [Log]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is the active form, not the one named by businessObjectInfo.FormUID as in
            // OnFormDataUpdateAfter.
            var formInstance = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The matching Freeze(false) is in the finally block, so the form is unfrozen even
                // when an exception reaches the catch.
                formInstance.Freeze(true);
                // If the factory returns an object that is not an IItemClassification, the as
                // casts give null, and the next call throws into the catch below.
                var doc =
                 Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_StD_ItemClassification) as IItemClassification;
                (doc as UIUDOBean).LoadFromForm(formInstance);
                // Form values are loaded first so this check works on what the user entered; on
                // false, the document's ErrorDescription becomes the cancel message.
                if(!( doc as UIUDOBean).LoadToFormBeforeAdd(formInstance))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception cancels the add and shows the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formInstance.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs after the add and clears the GroupName user data source on the active form.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formInstance = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formInstance.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_StD_ItemClassification) as IItemClassification;
                (doc as UIUDOBean).LoadFromForm(formInstance);

                // Same load-then-check order as the add handler, using the update variant of the
                // check.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(formInstance))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formInstance.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler resolves the form from the event's FormUID rather than the active form.
            var formInstance = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                formInstance.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_StD_ItemClassification) as IItemClassification;
                (doc as UIUDOBean).LoadToForm(formInstance);
                try
                {
                    // Item throws when no Load data source exists, so the catch creates it as a
                    // short number of size 5 and sets it. This handler has no outer catch, so
                    // other exceptions propagate after unfreezing.
                    formInstance.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    formInstance.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    formInstance.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                formInstance.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formInstance = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a factory exception is not turned into a
            // cancelled event.
            var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_StD_ItemClassification) as IItemClassification;
            try
            {
                formInstance.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(formInstance);
                // When CanDelete is true, SetBubbleEvent is not called at all. When it is false, a
                // status bar message by key is shown and the delete is cancelled.
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formInstance.Freeze(false);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formInstance = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formInstance.Freeze(true);
                // Reads the form into the document and writes it straight back, letting the
                // document refresh the form after a record loads.
                var ItemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_StD_ItemClassification) as IItemClassification;
                (ItemClassification as UIUDOBean).LoadFromForm(formInstance);
                (ItemClassification as UIUDOBean).LoadToForm(formInstance);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formInstance.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_ItemClass form type is handled; data events from all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }

    }
}
