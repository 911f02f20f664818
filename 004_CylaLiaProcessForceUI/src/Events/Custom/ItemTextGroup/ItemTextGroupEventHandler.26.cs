/*
 * Handles item events for the item text group form. It suppresses matrix loads while the "Load"
 * counter set after updates is positive, and reloads the form through an item text group bean when
 * a listed item changes. It also rescales the form after resizes. OnFormLoadAfter must run before
 * any resize that is acted on, because it creates rectangleResizer and arms the flag that makes
 * the first resize be skipped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.GeneralService;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataTypes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Item events for the item text group form; HandleEvent limits them to forms of type
    /// DORBEFEN_ItemTxtGrp.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {

        public ItemTextGroupEventHandler()
            : base()
        {
            // Starts true, so the first resize event received is ignored.
            this.isFormResizedForInitialization = true;
            // Only changed items whose UID is in this list trigger the reload in OnValidateAfter.
            this.ItemsToValidate = new List<string>() ;
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The counter is read from the active form. After an update,
            // ItemTextGroupDataEventHandler sets it to "4". Each load then cancels and decrements
            // it, 4→3→2→1→0, and the fifth load goes ahead. A missing or non-numeric value throws,
            // and the empty catch lets the load proceed.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                Int32 loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loads > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is read into the bean and written back so that the bean's view of the data
            // is reflected on the form. An error is shown on the status bar, and the form is
            // unfrozen in the finally block.
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                    (masterData as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width come from the form's XML definition. If either is 0, or reading
                // throws, a default of 330 by 520 is used.
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");

                if (height == 0 || width == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }

            // Re-arming the flag after load skips the resize that comes with opening the form.
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes that follow the skipped one rescale the form. The flag is
            // cleared on every call.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                // An empty name array is passed, whereas the item text form passes "Rect".
                rectangleResizer.Resize(form, new string[0]);
            }
            this.isFormResizedForInitialization = false;
        }

        #region Helper

        #region private

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        #endregion
        #endregion

        #region Item

        #endregion

        #region Form

        #endregion

        #region Handle

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Item events are only handled for forms whose type is DORBEFEN_ItemTxtGrp.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
        #endregion
    }
}
