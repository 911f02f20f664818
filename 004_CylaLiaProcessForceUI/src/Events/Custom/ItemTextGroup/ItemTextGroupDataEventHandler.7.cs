/*
 * Handles data events for the form whose type is DORBEFEN_ItemTxtGrp. Before add and update, each
 * handler creates a fresh item text group document, fills it from the form and asks it to write
 * back; it reports the outcome through SetBubbleEvent, with the document's ErrorDescription or the
 * exception message on failure. Before delete, it asks the document whether deletion is allowed.
 * After load and update, it refreshes the form from a document. Each handler freezes the form
 * while it works and unfreezes it in a finally block. HandleEvent limits these handlers to the one
 * form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() : base() { }

        [Extreeme]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The before-events act on whichever form is active, not on the form named in
            // businessObjectInfo, unlike OnFormDataUpdateAfter.
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                // The document is rebuilt on every event and filled from the form, so no state is
                // carried from one event to the next.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (doc as UIUDOBean).LoadFromForm(activeForm);
                // A false result reports the document's own ErrorDescription, and true is reported
                // explicitly on success.
                bool loaded = (doc as UIUDOBean).LoadToFormBeforeAdd(activeForm);
                if (!loaded)
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast that leaves doc null, is reported as
                // false with its message rather than thrown to the caller.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when validation throws.
                activeForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        [Extreeme]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Extreeme]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (doc as UIUDOBean).LoadFromForm(activeForm);
                bool loaded = (doc as UIUDOBean).LoadToFormBeforeUpdate(activeForm);
                if (!loaded)
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        [Extreeme]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form is looked up by businessObjectInfo.FormUID. Only a finally follows the
            // try, so exceptions from here on reach the caller after the form is unfrozen.
            Form activeForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                activeForm.Freeze(true);
                ((UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup) as UIUDOBean).LoadToForm(activeForm);

                // Item throws when no "Load" user data source exists, so the catch adds it as a
                // short number of size 5 and then sets the same value.
                try
                {
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }
       
        [Extreeme]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure in CreateDocument is not caught
            // here and the form is never frozen.
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
            try
            {
                activeForm.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(activeForm);
                bool result = doc.CanDelete();
                // Only a refusal is reported; when CanDelete returns true, SetBubbleEvent is not
                // called at all.
                if (!result)
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        [Extreeme]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                // The document is filled from the form and then written straight back, so it can
                // recompute what the form shows after a record loads.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (doc as UIUDOBean).LoadFromForm(activeForm);
                (doc as UIUDOBean).LoadToForm(activeForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        [Extreeme]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemTxtGrp" reach the handlers; the
            // comparison is ordinal and case-sensitive.
            bool res = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            return res;
        }
    }
}
