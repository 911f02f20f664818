/*
 * Handles item events for the item text form. It rebuilds an item text document bean from the form
 * whenever fields change or a group is chosen, then writes it back. It also opens the linked group
 * record, suppresses matrix loads while a "Load" counter is positive, and rescales a rectangle on
 * resize. Resizing depends on OnFormLoadAfter creating rectangleResizer and setting the flag that
 * makes the first resize after load be skipped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.GeneralService;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataTypes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Item events for the item text form; HandleEvent limits them to forms of type DORBEFEN_IText.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {

        public ItemTextEventHandler()
            : base()
        {
            // The flag starts true, so the first resize event received is skipped;
            // OnFormResizeAfter then clears it.
            this.isFormResizedForInitialization = true;
            // OnValidateAfter's full reload branch only runs for item UIDs held in this list.
            this.ItemsToValidate = new System.Collections.Generic.List<string>() ;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Pressing the group code link opens the group's master data form, based on the
            // U_GrpCode currently on the form rather than on saved data.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                Form form = itemEvent.CurrentForm;

                IItemText masterData = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemText);
                (masterData as API.Core.UIUDOBean).LoadFromForm(form);

                // With no group code there is nothing to open, so the press is still cancelled and
                // nothing else happens.
                if (String.IsNullOrEmpty(masterData.U_GrpCode))
                {
                    this.SetBubbleEvent(false);
                    return;
                }

                FormOpener.OpenMasterDataForm("DORBEFEN_40", masterData.U_GrpCode, false);
                // Cancelling the event after opening the form keeps the press from going any
                // further.
                this.SetBubbleEvent(false);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source acts as a countdown: each matrix load while it is
                // positive is cancelled and the count drops by one. For example, a value of "2"
                // blocks two loads (2→1, 1→0), and the third load proceeds. A missing data source
                // or a non-numeric value throws, and the empty catch lets the load go ahead.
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

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // For a changed item listed in ItemsToValidate, the form is read into the bean and
            // written back. The return means the grpCodCmb handling below is skipped for such
            // items.
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing during the round trip. The finally
                    // block unfreezes it even when loading fails, and a failure is only shown on
                    // the status bar.
                    form.Freeze(true);
                    IItemText masterData = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemText) as IItemText;
                    (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                    (masterData as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally { form.Freeze(false); }
                return;
            }

            // Clearing the group code also blanks the displayed group name and writes an empty
            // U_GrpCode back through the bean, so the name and code stay consistent.
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form form = itemEvent.CurrentForm;
                // The item is read as an EditText, so a different control type here would throw an
                // invalid cast that nothing catches.
                if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        IItemText masterData = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemText) as IItemText;
                        (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                        masterData.U_GrpCode = "";
                        (masterData as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { form.Freeze(false); }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default height and width are read from the form's XML definition under the
                // current directory, using the type prefix to find the entry.
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                // A zero from either read, or any exception, falls back to a height of 330 and a
                // width of 520.
                if (height == 0 || width == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }

            // Setting the flag again after load makes the resize that accompanies opening the form
            // be ignored.
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The rectangle is only rescaled in the after-action phase of later resizes. The flag
            // is cleared on every call, including a skipped one.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "Rect" });
            }
            this.isFormResizedForInitialization = false;
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent ce = itemEvent.CFL_Event;
            // When SelectedObjects is null, nothing was picked, so the form is left untouched.
            if (ce.SelectedObjects == null) return;
            Form form = itemEvent.CurrentForm;
            // The form is frozen before the try block, so the finally block always unfreezes it,
            // even if reading the selection throws.
            form.Freeze(true);
            try
            {
                string uid = ce.ChooseFromListUID;
                switch (uid)
                {
                    case "CFL_1":

                        IItemText masterData = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemText);
                        (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                        // Only the first selected row (index 0) is used. Its Code becomes
                        // U_GrpCode and its U_GrpName fills the display-only GroupName source.
                        masterData.U_GrpCode = ce.SelectedObjects.GetValue("Code", 0);
                        (masterData as API.Core.UIUDOBean).LoadToForm(form);

                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = ce.SelectedObjects.GetValue("U_GrpName", 0);
                        // Changing these values through data sources does not by itself flag the
                        // record as changed, so OK mode is switched to update mode to allow
                        // saving.
                        if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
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
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // The group name is shown from a user data source, so it is blanked on a form status
            // change. Any error, such as a missing data source, is ignored.
            try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = ""; } catch (Exception) { }
        }
        #endregion

        #region Handle

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Item events are only handled for forms whose type is DORBEFEN_IText.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }
        #endregion

        #region Not Required
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
