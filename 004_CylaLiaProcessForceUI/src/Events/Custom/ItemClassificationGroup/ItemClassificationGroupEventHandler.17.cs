/*
 * Handles item events for forms of type "DORBEFEN_ItemClasGrp", which HandleEvent selects by
 * FormTypeEx. Loading the form sets up a RectangleResizer from the form XML's default size. A
 * shared flag makes the first resize after construction or load skip resizing. A "Load" user data
 * source acts as a counter that blocks matrix loads. Validating a listed item reads the form into
 * an item classification group document and writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            // Starting true means the first resize event is skipped rather than resizing a form
            // that is still initializing.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds a countdown: "2" blocks the next two matrix loads, leaving "1" and
                // then "0". A non-numeric value throws, is caught, and lets the load proceed.
                int load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    // An empty document is enough here, since its values come from the form
                    // itself.
                    var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIG) as IItemClassificationGroup;
                    (tmp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    (tmp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                  
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when the round trip
                    // throws.
                    frm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int defaultWitdh = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");

                // A zero for either dimension falls back to the 330 by 520 minimum, the same as
                // when reading the XML throws.
                if (defaultHeight == 0 || defaultWitdh == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);//min
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWitdh);
                }

            }
            catch (Exception) 
            {
                rectangleResizer = new RectangleResizer(330, 520);//min
            }
            // Re-arms the skip so the resize caused by loading does not run the resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events that come once the skip flag is cleared resize the form's
            // items.
            if (!itemEvent.BeforeAction && isFormResizedForInitialization == false)
            {

                Form frm = itemEvent.CurrentForm;
                rectangleResizer.Resize(frm, new string[0]);
            }
            // Every call clears the flag, so only the single resize right after construction or
            // load is skipped.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
           
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }

    }
}
