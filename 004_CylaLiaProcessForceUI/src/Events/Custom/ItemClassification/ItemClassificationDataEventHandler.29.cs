/*
 * Handles add, update, delete and load data events on item classification forms by creating a new
 * item classification UDO document each time and moving data between it and the form.
 * Before-events read the form into the document and let it check and refill the form, passing
 * false to SetBubbleEvent on failure. After-events clear or set user data sources, or push
 * document data back to the form. No state is kept between calls, and each form that gets frozen
 * is unfrozen in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// The handler is registered for the DORBEFEN_ItemClass form type, and HandleEvent checks the same
    /// type again.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {


        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new, empty document is created per event, so nothing carries over from earlier
                // events.
                API.Documents.ItemClassification.IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IIT_ItemClassification) as API.Documents.ItemClassification.IItemClassification;

                (itemClassificationDocument as UIUDOBean).LoadFromForm(form);
                // The form is read into the document first, so LoadToFormBeforeAdd works on the
                // values the user entered; a false result means its ErrorDescription holds the
                // reason.
                if (!(itemClassificationDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemClassificationDocument.ErrorDescription);
                }

                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from the cast or document calls, is turned into a
                // false bubble with its message rather than escaping the event.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the form never stays frozen.
                form.Freeze(false);
            }


        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs after a successful add, with no freeze or try block; it throws if the active
            // form has no "GroupName" user data source.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                API.Documents.ItemClassification.IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IIT_ItemClassification) as API.Documents.ItemClassification.IItemClassification;

                (itemClassificationDocument as UIUDOBean).LoadFromForm(form);
                // Same read-then-check order as the add path, using the update variant of the
                // check.
                if (!(itemClassificationDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemClassificationDocument.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form is looked up by the event's FormUID instead of
            // taking the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                API.Documents.ItemClassification.IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IIT_ItemClassification) as API.Documents.ItemClassification.IItemClassification;

                (itemClassificationDocument as UIUDOBean).LoadToForm(form);
                // There is no catch around this method, so an exception from LoadToForm passes to
                // the caller after the finally unfreezes the form.
                try
                {
                    // Item throws when "Load" does not exist yet; the catch then adds it as a
                    // short number of size 5 and sets the same value, so the second and later
                    // updates reuse it.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so a failure here is not turned into a false bubble and
            // happens before the form is frozen.
            var itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IIT_ItemClassification) as API.Documents.ItemClassification.IItemClassification;
            try
            {
                form.Freeze(true);
                (itemClassificationDocument as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called here at all.
                if (!itemClassificationDocument.CanDelete())
                {
                    // The status bar message is shown in addition to the document's own
                    // ErrorDescription passed on the next line.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemClassificationDocument.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form is read into a new document and then written straight back, so the
                // document can refill the form from the loaded data.
                API.Documents.ItemClassification.IItemClassification itemClassificationDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IIT_ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                (itemClassificationDocument as UIUDOBean).LoadFromForm(form);
                (itemClassificationDocument as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                // A false bubble is set here even though this is an after-event.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            {
                // Compares FormTypeEx exactly and case-sensitively with the registered type
                // string.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            }

     
    }
}
