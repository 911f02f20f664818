/*
 * Handles data events for forms of type "DORBEFEN_ItemClass" by moving their contents through an
 * item classification document. Each handler gets a fresh document from the factory, so no state
 * is kept between events. The form is filled into the document, which then checks the data or
 * writes it back to the form. Before-handlers report their outcome through SetBubbleEvent, and
 * passing false with a message stops the add, update or delete. The form is frozen while this runs
 * and unfrozen in a finally block, so it is released even when an exception is thrown.
 */
#pragma warning disable

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using System;

    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            // The form is taken from the application's active form, not from
            // businessObjectInfo.FormUID.
            global::SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and rewrites its
                // fields.
                form.Freeze(true);

                // The document is created new on each call, so its contents come only from the
                // current form.
                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.O_ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;

                (ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription is passed on as the message.
                if (!(ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, ItemClassification.ErrorDescription);
                }
                else
                    this.SetBubbleEvent(true);
            }
            catch (global::System.Exception ex)
            {
                // An exception thrown by the factory or by the document also cancels the add,
                // using the exception message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            // Once the add has gone through, the "GroupName" user data source on the active form
            // is set to an empty string.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            global::SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.O_ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;

                (ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // This follows the same path as the add check but calls LoadToFormBeforeUpdate,
                // and a false result blocks the update.
                if (!(ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, ItemClassification.ErrorDescription);
                }
                else
                    this.SetBubbleEvent(true);
            }
            catch (global::System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            // This handler finds its form through the event's FormUID, unlike the other handlers,
            // which use the active form.
            global::SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // This method has no catch block. An exception from LoadToForm is still thrown to
                // the caller, but only after the finally block unfreezes the form.
                form.Freeze(true);

                (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.O_ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                try
                {
                    // If "Load" is not yet a user data source on the form, Item throws. The catch
                    // then adds it as a short number of size 5 and sets it to "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", global::SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            global::SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            // The document is created before the try block, so an error from the factory is not
            // caught here.
            CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.O_ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;

            try
            {
                form.Freeze(true);

                (ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a message key is shown on the status bar and the
                // delete is cancelled with the document's ErrorDescription. When it returns true,
                // this method makes no SetBubbleEvent call.
                if (!ItemClassification.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, ItemClassification.ErrorDescription);
                }
            }
            catch (global::System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            // After a record loads, the form is read into a new document, and the document then
            // writes its values back into the same form.
            global::SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.O_ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;

                (ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (ItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (global::System.Exception ex)
            {
                // A failure here is reported through SetBubbleEvent with the exception message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent( ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemClass" are handled, using a
            // case-sensitive compare.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
#pragma warning restore
