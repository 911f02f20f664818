/*
 * Handles item events for the DORBEFEN_ItemGrpGrp form, and HandleEvent accepts only that form
 * type. A counter in the form's Load user data source cancels that many matrix loads. Changing a
 * field listed in ItemsToValidate sends the form's data through an item group group document
 * object and back. Resizes scale the Rect item against a default size read from the form's XML
 * definition. The isFormResizedForInitialization flag, set in the constructor and after each form
 * load, makes the resize handler skip one resize before resizing starts.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Controls.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // Load acts as a countdown: with a value of 2, the first two matrix loads are
                // cancelled, leaving 1 and then 0, and the third load goes through. If the value
                // does not parse as an integer, the empty catch takes it and the load goes ahead.
                int toLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (toLoad > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (toLoad - 1).ToString();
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
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var currentForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while its data is copied into the
                    // document and back. If that fails, the error message goes to the status bar,
                    // and the finally block still unfreezes the form.
                    currentForm.Freeze(true);
                    var pfUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    ((object)pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    ((object)pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                // A zero from either lookup, or any exception while reading the file, gives the
                // fallback size of 330 high by 520 wide.
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so after a form load one resize is skipped and
            // each later one resizes the Rect item.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "Rect");
            }
            this.isFormResizedForInitialization = false;
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
    
}
