/*
 * Handles SAP Business One data events (add, update, delete, load) for DORBEFEN_IText forms by
 * creating an item-text document through Factory.UdoFactoryClass and moving values between it and
 * the form. Before-events copy the form into the document, let it validate, and cancel the
 * operation through SetBubbleEvent(false, message) when validation fails or an exception occurs.
 * After-events reset or reload form values. Every handler that touches the form freezes it while
 * working and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        #region methods

        /// <summary>
        /// Reads the form into a new document, then LoadToFormBeforeAdd decides the outcome: false
        /// cancels the add with the document's ErrorDescription, and true lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IItemText itemText = null;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values are written, and the finally block
                    // unfreezes the form even when the factory or the document throws.
                    form.Freeze(true);
                    itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IText) as IItemText;

                    ((itemText as UIUDOBean)).LoadFromForm(form);
                    if (!(itemText as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, ((IUDOBean)itemText).ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception from the factory or the document cancels the add with its
                    // message instead of propagating. The outer catch only sees failures from the
                    // ActiveForm lookup or the unfreeze, and it rethrows them.
                    this.SetBubbleEvent(false, ex.Message);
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
        /// After a successful add, clears the GroupName user data source on the active form. If the
        /// form has no such source, Item throws and the exception is rethrown to the caller.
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
        /// Follows the same path as the add-before handler, but validates through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IItemText itemText = null;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IText) as IItemText;

                    ((itemText as UIUDOBean)).LoadFromForm(form);
                    if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(form))
                        this.SetBubbleEvent(false, ((IUDOBean)itemText).ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// Uses the form named by the event's FormUID rather than the active form. The new document
        /// is written straight to the form without reading from it first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // No inner catch here, so any exception reaches the caller instead of setting
                    // the bubble flag.
                    form.Freeze(true);
                    ((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IText) as IItemText) as UIUDOBean).LoadToForm(form);
                    // Item throws when the Load data source does not exist yet. The catch then
                    // creates it as a short number of size 5 and sets it, so only the first update
                    // on a form adds the source.
                    try
                    {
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
        /// The document is created outside the inner try, so a factory failure skips the
        /// SetBubbleEvent catch and is rethrown. When CanDelete returns true, no bubble value is
        /// set here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IItemText itemText = null;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IText) as IItemText;
                try
                {
                    form.Freeze(true);

                    ((itemText as UIUDOBean).LoadFromForm(form));
                    if (!((IUDOBean)itemText).CanDelete())
                    {
                        // The key is passed to StatusBarTools before the delete is cancelled.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, ((IUDOBean)itemText).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// Reads the form into the document and then writes the document back with LoadToForm. Any
        /// failure sets the bubble flag to false with the message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IText) as IItemText;

                    ((itemText as UIUDOBean).LoadFromForm(form));

                    (itemText as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// The comparison is ordinal and case-sensitive, so "dorbefen_itext" would not match.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled; every other form's data events pass
            // through this handler untouched.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }

        #endregion methods
    }
}
