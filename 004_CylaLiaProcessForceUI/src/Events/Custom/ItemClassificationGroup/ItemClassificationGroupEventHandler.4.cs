/*
 * Handles SAPbouiCOM item events for the "DORBEFEN_ItemClasGrp" form type. It holds back matrix
 * loads while the form's "Load" user data source counts down. When a listed item changes, it sends
 * the form's values through an item classification group document and back to the form. It resizes
 * the form's items with a RectangleResizer whose default size is read from the form's XML
 * definition. A flag set in the constructor and again on form load makes the next after-resize
 * event skip resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;


using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.CapacityCalendarControl.ViewModels;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
            
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                var loadData = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                // The "Load" counter says how many upcoming matrix loads to cancel. With "2", the
                // next two events are cancelled (2 to 1, then 1 to 0) and the third goes ahead. If
                // the value fails to convert, the exception is caught before any change and the
                // event is left alone.
                if (loadData > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadData - 1).ToString();
                }
            }
            catch (Exception e)
            {

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
                    SwitchPanel(ref itemEvent);
                
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the item's value actually changed and its ID is in ItemsToValidate,
            // so other validate events cost nothing.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document reads and rewrites
                    // it. The finally block unfreezes the form even if loading fails, and any
                    // error message is shown on the status bar.
                    form.Freeze(true);
                    var group = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.otItemClassificationGroup) as
                        CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup);
                    (group as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                   (group as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message,
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory +
                    @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
                    "DORBEFEN_ItemClasGrp_");
                var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory +
                    @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
                    "DORBEFEN_ItemClasGrp_");
                // A zero height or width from the XML, or an exception while reading it, falls
                // back to height 330 and width 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer =
                        new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }

            // Set after the resizer is built, so the resize event that follows the form load does
            // not rearrange items.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and not while the flag is set. The flag is cleared
            // on every call, even a before-action one, so each later after-resize event calls
            // Resize.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var formResized = itemEvent.CurrentForm;
                // An empty array is passed as the item list.
                rectangleResizer.Resize(formResized, new string[] { });
            }

            isFormResizedForInitialization = false;
        }


        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms whose FormTypeEx matches the same form type named in
            // the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
    }
}
