/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp". On form
 * load it builds a RectangleResizer from default sizes read from the form XML, and later resize
 * events stretch the "oprRect" item, skipping the first resize after load. Validation of listed
 * items pushes the form through an item phrase group document and back. Matrix loads are cancelled
 * while a "Load" counter on the form is positive.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    using API.Core;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Makes the first resize event skip Resize, since rectangleResizer is only built in
            // OnFormLoadAfter.
            this.isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter does nothing until item UIDs are added.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // "Load" works as a countdown: a value of 2 cancels this load and the next,
                // storing 1 and then 0. A missing or non-numeric value throws, the catch ignores
                // it, and the load goes ahead.
                var loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the reload, and the finally block unfreezes
                    // the form even if loading fails.
                    form.Freeze(true);
                    // A new document with an empty key is filled from the form and then written
                    // back, so the form shows the values as the document holds them.
                    var UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPG) as IItemPhraseGroup;
                    (UDO as UIUDOBean).LoadFromForm(form);
                    (UDO as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors go to the status bar rather than out of the event handler.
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
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // If either size is zero, the 330 by 520 fallback is used, the same one as when
                // reading throws.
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

            this.isFormResizedForInitialization = true;
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events once the initial one is past.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;

                this.rectangleResizer.Resize(form, new string[] { "oprRect" });
            }

            // The flag is also cleared by a before-action event, so the after-action event that
            // follows it is not skipped.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx is "DORBEFEN_ItemPhGrp" are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
