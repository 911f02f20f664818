/*
 * Handles data events of the "DORBEFEN_IText" form for the item-text document. Each handler
 * fetches a form, freezes it, builds a fresh item-text document from the factory and moves data
 * between the document and the form, unfreezing in a finally block. The before-add and
 * before-update checks set the bubble flag from the document's result, and an exception sets it to
 * false with the exception message. Before-delete sets the flag to false only when the document
 * reports it cannot be deleted.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The same form type string is compared in HandleEvent below.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {

        #region Standard evetnts
        public ItemTextDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try, so the finally can unfreeze it; an exception from
            // this call is not turned into a cancelled event.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                // A new document is created on every event, so no document state is kept between
                // events.
                var iText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ut_ItemText) as IItemText;
                ((UIUDOBean)(iText as UIUDOBean)).LoadFromForm(activeForm);

                // A false result sets the bubble flag to false with the document's
                // ErrorDescription; true lets the add continue.
                if (!(iText as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    SetBubbleEvent(false, ((IUDOBean)iText).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception, including a failed cast to UIUDOBean, sets the bubble flag to
                // false with its message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the "GroupName" user data source after a successful add; with no try block, a
            // missing data source throws out of this handler.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                var iText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ut_ItemText) as IItemText;
                ((UIUDOBean)(iText as UIUDOBean)).LoadFromForm(activeForm);
                // Same pattern as the before-add handler, but with the update check.
                if (!(iText as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    SetBubbleEvent(false, ((IUDOBean)iText).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form by the event's FormUID rather than the active form.
            var BoForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so exceptions propagate after the form is unfrozen.
            try
            {
                BoForm.Freeze(true);
                ((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ut_ItemText) as IItemText) as UIUDOBean).LoadToForm(BoForm);
                // Item throws if "Load" does not exist yet; the catch then adds it as a short
                // number of size 5 and sets the same value.
                try
                {
                    BoForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    BoForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    BoForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                BoForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so an exception from the factory is not caught by this
            // handler.
            var itemDetails = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ut_ItemText) as IItemText;
            try
            {
                activeForm.Freeze(true);
                (itemDetails as UIUDOBean).LoadFromForm(activeForm);
                // When CanDelete returns true, the bubble flag is left untouched and the delete
                // goes ahead.
                if (!((IUDOBean)itemDetails).CanDelete())
                {
                    // The argument is a message key, shown on the status bar before the bubble
                    // flag is set to false.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ((IUDOBean)itemDetails).ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var BoForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                BoForm.Freeze(true);
                // Reading the form into the document and writing it straight back lets the
                // document refresh what the form shows.
                var iText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ut_ItemText) as IItemText;
                (iText as UIUDOBean).LoadFromForm(BoForm);
                (iText as UIUDOBean).LoadToForm(BoForm);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                BoForm.Freeze(false);
            }
        }
        #endregion Standard Events

        /// <summary>
        /// String.Equals is ordinal and case-sensitive, so "dorbefen_itext" would not match; a null
        /// FormTypeEx would throw.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IText" are handled; events from any other form type are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }

    }
}
