/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemClasGrp". While the "Load"
 * user data source holds a positive count, each matrix load is cancelled. After a listed item is
 * validated, the form is refilled through an ItemClassificationGroup document. On form load, a
 * RectangleResizer is built from the default size in the XML form definition, and later resizes
 * use it. The isFormResizedForInitialization flag makes the first resize after construction or
 * load skip scaling.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.VirtualTable;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            // Set here too, so a resize arriving before any form load is also skipped once.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reacts only to item UIDs in this list.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" value works as a countdown: each load seen while it is positive
                    // is cancelled and the count is decremented, so a value of 2 blocks the next
                    // two loads. If the value is missing or not a number, the exception is
                    // swallowed and the load proceeds.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    { 
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch { };
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while it is refilled; the finally block
                    // unfreezes it even when loading fails.
                    form.Freeze(true);
                    // A fresh document reads the current form values and then writes its state
                    // back, so the form shows what the document holds after loading.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors appear as a short status bar message and are not rethrown, so
                    // validation continues.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                try
                {
                    int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    // A zero from either reader counts as having no stored size, so the resizer
                    // falls back to 330 by 520, the same size used when reading the XML throws.
                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Makes the resize event that follows loading skip scaling.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex) { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Scales only on after-action events that are not the initialization resize. The
                // flag is cleared either way, so every later resize is applied.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[0]);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events whose form type matches this exact string are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            }
            catch (Exception ex) { throw; }
        }
    }
}
