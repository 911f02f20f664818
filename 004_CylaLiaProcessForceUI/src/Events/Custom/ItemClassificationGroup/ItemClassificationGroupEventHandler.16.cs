/*
 * Handles SAP Business One item events for the form whose type is "DORBEFEN_ItemClasGrp". While
 * the form's "Load" counter is positive it blocks matrix loads. After a listed item's value
 * changes it refreshes the form through the item classification group document. It also rescales
 * the form's items on resize. The shared flag isFormResizedForInitialization and the resizer built
 * in OnFormLoadAfter make the first resize after construction or load a no-op, and only later
 * resizes are applied.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Core.UserFieldManagement;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.Model.Documents.ItemClassificationGroup;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.Model.Documents.ClassificationGroup;
using System.Linq;
using static CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    [global::PostSharp.Patterns.Diagnostics.Log]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting with the flag set skips the first resize. ItemsToValidate starts empty, so no
        /// item triggers a refresh until UIDs are added.
        /// </summary>
        public ItemClassificationGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                Form form = itemEvent.CurrentForm;
                try
                {
                    // "Load" counts how many upcoming matrix loads to block, each blocked load
                    // taking one off. For example, "2" blocks the next two loads and leaves "0". A
                    // missing source or non-numeric value is swallowed by the inner catch, and the
                    // load goes ahead.
                    int intLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (intLoad > 0)
                    {
                        // Clears the bubble-event flag so this matrix load does not continue.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (intLoad - 1).ToString();
                    }
                }
                catch
                {
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only when the value actually changed and the item's UID is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing keeps the form from repainting between the read and the
                        // write-back. The finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        // Builds an empty document, fills it from the form, then writes it back,
                        // so the form shows the values as the document holds them after loading.
                        var icgDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                        (icgDocument as UIUDOBean).LoadFromForm(form);
                        (icgDocument as UIUDOBean).LoadToForm(form);
                    }
                    catch(Exception ex)
                    {
                        // Failures are shown on the status bar instead of being thrown, so a bad
                        // value does not abort the event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default size comes from the form's XML under the current directory. If
                    // either dimension is 0, or reading throws, the resizer falls back to height
                    // 330 and width 520.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Marks the next resize, the form's initial sizing, to be skipped.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes past the first are applied. The flag is cleared either
                // way, so every later resize reaches Resize.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Claims the event only for this form type, matching the EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
