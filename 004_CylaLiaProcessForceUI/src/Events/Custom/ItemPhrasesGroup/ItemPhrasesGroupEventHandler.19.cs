/*
 * Handles events for the item phrases group form. A "Load" user data source acts as a counter that
 * cancels that many matrix loads. Changes to items in the tracked list make the form's values pass
 * through an item phrase group document and back. The "oprRect" rectangle is scaled when the form
 * is resized. OnFormLoadAfter must build the resizer before OnFormResizeAfter can use it, and it
 * sets a flag so the first resize after load is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.QueryBuilding;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Dialog.Standard;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Events are dispatched only for form type "DORBEFEN_ItemPhGrp", the same string HandleEvent
    /// checks.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPhGrp")]
    [Log]
    class ItemPhrasesGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so a resize arriving before OnFormLoadAfter has created the resizer only
            // clears the flag and never touches the null resizer.
            isFormResizedForInitialization = true;
            // OnValidateAfter reacts only to item UIDs held in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Holds how many matrix loads to cancel: a value of "2" cancels the next two
                // loads, stepping to "1" and then "0". A missing data source or non-numeric value
                // throws, the catch ignores it, and the load goes ahead.
                int currentLoadingCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoadingCount > 0)
                {
                    // Cancels this load before the counter is decremented.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoadingCount - 1).ToString();

                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Requires both a real value change and a tracked item, so untouched or untracked
            // fields cause no reload.
            if (itemEvent.ItemChanged && (ItemsToValidate.Contains(itemEvent.ItemUID)))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing means the read-then-write round trip repaints once; the finally
                    // block unfreezes even when loading throws.
                    form.Freeze(true);
                    // A new document with an empty key is filled from the form and written
                    // straight back, so the form shows values as the document holds them.
                    IItemPhraseGroup currentItemPhraseGroup = UdoFactoryClass.CreateDocument( string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    ((UIUDOBean)currentItemPhraseGroup).LoadFromForm(form);
                    ((UIUDOBean)currentItemPhraseGroup).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Failures are reported on the status bar rather than rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");


                // A zero in either dimension is treated as unusable and falls back to the same 330
                // height by 520 width used when reading fails.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Makes the next resize, the one caused by the form opening, skip scaling.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                // After the skipped first resize, each later after-action resize scales "oprRect"
                // with the loaded defaults.
                if (!isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "oprRect" });
                }
            }
            // Cleared on both before and after passes, so a before-action event also ends the
            // skip.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Must match the form type in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
