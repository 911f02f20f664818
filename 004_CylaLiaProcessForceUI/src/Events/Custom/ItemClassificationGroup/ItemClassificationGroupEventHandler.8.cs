/*
 * Handles UI events for the "DORBEFEN_ItemClasGrp" form. It skips a counted number of matrix
 * loads, refreshes the form through an item classification group document when a tracked item
 * changes, and resizes the form with a RectangleResizer. OnFormLoadAfter must create that resizer
 * before OnFormResizeAfter can use it. A shared flag makes the resize call that follows
 * initialization or load do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.ItemsProperties;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.JournalVoucher;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {

            // While true, the next OnFormResizeAfter call does no resizing. Every call to that
            // method clears it.
            this.isFormResizedForInitialization = true;
            // OnValidateAfter refreshes only for item UIDs in this list, and the list starts
            // empty.
            this.ItemsToValidate = new List<string>();
  


        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            Form CurrentForm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds a countdown of matrix loads to suppress. For example, "2" blocks
                // two loads (2→1, 1→0), and the third proceeds. If the source is missing or the
                // value is not a number, the empty catch lets the load go on.
                int load = System.Convert.ToInt32(CurrentForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Stops this matrix load from being passed on.
                    base.SetBubbleEvent(false);

                    CurrentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }

            }
            catch
            {
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
               
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // Freezing prevents redraws while values are read and written back. The
                    // finally block always unfreezes, even after an error.
                    form.Freeze(true);
                    // Creates an empty document, fills it from the form, and writes it back so the
                    // form shows the document's values. Any failure appears as a short status-bar
                    // error.
                    API.Documents.ItemClassificationGroup.IItemClassificationGroup icg = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    ((object)icg as API.Core.UIUDOBean).LoadFromForm(form);
                    ((object)icg as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
  
        }



        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                       
                int defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");

                // A zero for either dimension means no usable size, so the fallback of height 330
                // and width 520 is used. The constructor takes height before width.
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }

            this.isFormResizedForInitialization = true;
        }


        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            // Resizes only after the action, and not on the first call following initialization or
            // load.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form CurrentForm = itemEvent.CurrentForm;
                // Depends on OnFormLoadAfter having created rectangleResizer.
                this.rectangleResizer.Resize(CurrentForm);

            }
            // Cleared even on a before-action call. If the before-action call comes first, its
            // after-action call then resizes.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
          
            // Only events from this form type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
    }
}
