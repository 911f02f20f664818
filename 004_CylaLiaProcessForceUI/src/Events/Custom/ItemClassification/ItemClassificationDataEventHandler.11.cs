/*
 * Handles the SAP Business One data events of the item classification form. Before an add or
 * update, it builds a new item classification document from the form's current values and cancels
 * the event, with the document's error text, when the document's check fails. Before a delete, it
 * cancels when the document reports that it cannot be deleted. After a load or update, it writes
 * document data back into the form. Each handler creates its own document through the factory, and
 * the class keeps no fields, so nothing is carried from one event to the next.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_ItemClass form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Works on the application's active form rather than the form named in businessObjectInfo.
        /// Any exception raised inside the inner try does not escape: it is turned into a cancelled
        /// event whose message is the exception text. An exception from fetching the active form,
        /// or from the unfreeze in finally, is rethrown to the caller.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form repainting while it is read and written, and the
                    // unfreeze sits in finally so the form is released even when loading or
                    // checking throws.
                    form.Freeze(true);

                    // A new document is filled with LoadFromForm so that the check runs against
                    // the values as they stand on the screen, not against stored data.
                    var itemClassification = (
                                CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document__ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification);
                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // A false result cancels the add by turning bubbling off, passing the
                    // document's ErrorDescription as the message. A true result lets the add
                    // continue.
                    if (!(itemClassification as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, itemClassification.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a successful add, the GroupName user data source on the active form is emptied.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same steps as the add handler but checks with LoadToFormBeforeUpdate, so the
        /// same freeze, catch and rethrow rules apply.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var itemClassification = (
                                CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document__ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification);
                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(itemClassification as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, itemClassification.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The form is looked up by businessObjectInfo.FormUID instead of taken as the active form.
        /// This handler has no inner catch, so any failure propagates after the form is unfrozen,
        /// and the event is never cancelled here. The document is only written to the form with
        /// LoadToForm; nothing is read from the form first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    var itemClassification = (
                                CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document__ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification);
                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    try
                    {
                        // If the form has no "Load" user data source, Item throws. The catch then
                        // creates the data source as a short number of length 5 and sets the same
                        // value, so both paths end with Load equal to "4".
                        form.DataSources.UserDataSources.Item("Load").Value = "4";

                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The document is created before the inner try, so a factory failure is not turned into a
        /// cancelled event; it reaches the outer catch and is rethrown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                var itemClassification = (
                            CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                            .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document__ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification);
                try
                {
                    form.Freeze(true);

                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // When CanDelete returns true, this handler does not call SetBubbleEvent at
                    // all.
                    if (!itemClassification.CanDelete())
                    {
                        // The status bar shows the text for this message key, and the event is
                        // then cancelled with the document's error description.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, itemClassification.ErrorDescription);
                    }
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the just-loaded record from the form into a new document, then writes that
        /// document back with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemClassification = (
                                CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document__ItemClassification) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification);
                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // An exception here is reported through SetBubbleEvent with its message
                    // instead of being thrown.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// A null FormTypeEx raises a NullReferenceException, which the catch rethrows.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemClass" are handled, matching
                // the EnableEvent attribute; the comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
