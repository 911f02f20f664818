/*
 * Validates and syncs an item group form around its add, update, delete and load events, and
 * decides whether each event may proceed. The add, update, delete and load handlers ask the
 * factory for a fresh item group document and fill it from the active form. On add or update they
 * let the document write back to the form and accept or cancel the event based on the result.
 * Delete is cancelled when the document refuses deletion, and after a load the document's values
 * are pushed back to the form. Every handler that touches the form freezes it during the work and
 * unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Copies the form into a new item group document with LoadFromForm(oForm, true), then lets
        /// LoadToFormBeforeAdd update the form; a false result cancels the add with the document's
        /// ErrorDescription, otherwise the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The active form is used rather than anything from businessObjectInfo, so the
                // handler acts on whichever form is active when the event arrives.
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    oForm.Freeze(true);
               
                    IItemGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (document as UIUDOBean).LoadFromForm(oForm, true);
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(oForm))
                        SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);

                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    // Any failure while loading or validating cancels the add with the exception
                    // text instead of propagating, so only errors outside this inner block reach
                    // the outer rethrow.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing here runs on success, cancellation and exception alike, so the
                    // form is never left frozen by this handler.
                    oForm.Freeze(false);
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
                // After a successful add, the active form's GroupName user data source is reset to
                // an empty string.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as the add handler, but calls LoadToFormBeforeUpdate, and its
        /// result decides whether the update proceeds.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (document as UIUDOBean).LoadFromForm(oForm, true);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                        SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);

                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    oForm.Freeze(false);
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
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure is not
                // converted into a cancelled event; it escapes to the outer catch and is rethrown.
                IItemGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

                try
                {
                    oForm.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(oForm);
                    // Only a refusal from CanDelete cancels the delete; when deletion is allowed,
                    // this handler sets no bubble state.
                    if (! (document as IUDOBean).CanDelete())
                    {
                        // Shows the status bar message for this key first, then cancels with the
                        // document's own error description.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
                    }

                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded record from the form into a document and lets LoadToFormAfterLoad write
        /// its values back to the form; an exception during either step sets the bubble state to
        /// false with the exception message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (document as UIUDOBean).LoadFromForm(oForm);
                    (document as UIUDOBean).LoadToFormAfterLoad(oForm);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only forms whose FormTypeEx is exactly "DORBEFEN_OIGroup" are handled; the comparison
            // is case-sensitive, so any other form type is ignored by every handler here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
