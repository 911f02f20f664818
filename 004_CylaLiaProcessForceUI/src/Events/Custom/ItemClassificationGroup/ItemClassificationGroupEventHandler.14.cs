/*
 * Handles item events for forms of type "DORBEFEN_ItemClasGrp". It holds back matrix-load events
 * while a "Load" counter in a user data source is positive. After a tracked item changes, it
 * reloads the form through an item classification group document. On resize it lays the controls
 * out again. OnFormLoadAfter builds the resizer from the default size in the form XML and sets a
 * flag, so the resize that comes with loading is skipped. ItemsToValidate starts empty, so the
 * validate path runs only after item IDs are added to it.
 */
using CylaLia.Core;
using CylaLia.Core.Application;
using CylaLia.Core.Helpers.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.PItemEvents;
using CylaLia.Core.UI.EventsFilter;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Activities;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataBinding;
using CylaLia.ProcessForce.API.Documents.Activities;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.API.QueryManager;
using CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using EventArgs = CylaLia.Core.UI.Events.EventArgs;
using Factory=CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            
            // Starting true means the first resize after construction does not rescale the form.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();            
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var f = itemEvent.CurrentForm;
            try
            {
                // Any failure to read or parse the counter is swallowed, and the event then passes
                // through unchanged.
                int load = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Each positive count blocks one matrix load and then lowers the count. For
                    // example, "2" blocks the next two loads, and after that the value "0" lets
                    // loads through.
                    SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            { }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value really changed and the item's UID is in the tracked list.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form f = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is read and rewritten; the finally
                    // block always unfreezes it, even after an error.
                    f.Freeze(true);
                    // A new document reads the current form values and writes them back, so the
                    // form shows them as the document holds them.
                    IItemClassificationGroup pcur = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (pcur as UIUDOBean).LoadFromForm(f);
                    (pcur as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                }
                catch (Exception ex)
                {
                    // Errors go to the status bar as a short message instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(string.Concat(System.Environment.CurrentDirectory, @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml"), "DORBEFEN_ItemClasGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(string.Concat(System.Environment.CurrentDirectory, @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml"), "DORBEFEN_ItemClasGrp_");
                // If the XML gives zero for height or width, or anything throws, the size falls
                // back to 330 by 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set so the resize that comes with form load keeps the layout instead of rescaling
            // it.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes that are not the first since load or construction rescale
            // the layout.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {       
                var f = itemEvent.CurrentForm;
                rectangleResizer.Resize(f, new string[0]);
            }
            // This clears on every call, including before-action ones, so any following resize
            // rescales.
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx matches the same type string as the
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
    }
}
