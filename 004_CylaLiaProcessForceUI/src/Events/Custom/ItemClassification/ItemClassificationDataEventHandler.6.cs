/*
 * Handles the add, update, delete and load data events of the item classification form in the SAP
 * Business One UI. Most handlers freeze the form, build a fresh item classification document from
 * the factory and copy the form's values into it. They then either validate through it or write
 * its values back to the form. The bubble event flag tells the platform whether the operation may
 * go ahead. Each handler takes no state from earlier events, since every one creates its own
 * document.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Only forms whose FormTypeEx equals "DORBEFEN_ItemClass" reach these handlers; HandleEvent
    /// applies the same check, so the two strings must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add and decides whether it may go ahead. The form is the active form, not
        /// one looked up from businessObjectInfo.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Fetched outside the try so the finally block can unfreeze it; if this call throws,
            // the exception leaves the method unhandled.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while fields are read and written; the finally block
                // unfreezes even when loading or validation throws.
                form.Freeze(true);
                var itemClassification = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // A false result rejects the add, and the document's ErrorDescription supplies the
                // text shown to the user.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception during loading or validation also cancels the add, with the
                // exception message as the reason.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, clears the GroupName user data source on the active form;
            // this handler has no freeze and no try block.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore but validates with LoadToFormBeforeUpdate, so an update is
        /// cancelled on the same conditions as an add.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch rethrows unchanged; only errors outside the inner try, such as
            // fetching the active form, escape this method.
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var itemClassification = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_ItemClassification) as IItemClassification;
                    (itemClassification as UIUDOBean).LoadFromForm(form);
                    if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemClassification.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the FormUID carried in the
                // event, not by taking the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_ItemClassification) as IItemClassification as UIUDOBean).LoadToForm(form);
                    // Writing to a missing Load data source throws, so the catch creates it as a
                    // short number of length 5 and then writes the same value.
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
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the bubble flag only to refuse the delete; when CanDelete succeeds, the flag is
        /// left as it was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a failure here skips the freeze
                // and is rethrown.
                var itemClassification = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_ItemClassification) as IItemClassification;
                try
                {
                    form.Freeze(true);
                    (itemClassification as UIUDOBean).LoadFromForm(form);
                    if (!(itemClassification.CanDelete()))
                    {
                        // Shows this message key on the status bar as well as passing
                        // ErrorDescription with the refusal.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemClassification.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, copies the form's values into a new document and writes them
        /// straight back to the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemClassification = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_ItemClassification) as IItemClassification;
                    (itemClassification as UIUDOBean).LoadFromForm(form);
                    (itemClassification as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // An exception here clears the bubble flag even though the load itself has
                    // already taken place.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Filters events to the one form type; the string must match the one in the
            // EnableEvent attribute.
            var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            return result;
        }
    }
}
