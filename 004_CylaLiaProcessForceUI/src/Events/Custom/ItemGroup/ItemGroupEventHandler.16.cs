/*
 * Handles UI events for one custom form type. A link button opens another form and searches it for
 * the current group code. Watched fields and a choose-from-list pick are re-synced by creating an
 * empty item-group document, loading it from the form and writing it back. A resizer is built on
 * form load from the form XML's default size and reused on later resizes. A flag shared by the
 * constructor, load and resize handlers makes the first resize after initialization skip resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    [Log]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so the first resize event does not use the resizer, which this class
            // only assigns in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter acts only on item UIDs listed here, so items must be
            // added for validation re-syncing to run.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                // The code is read from this form before the menu activation below makes another
                // form the active one.
                IItemGroup oIG = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemGroup) as IItemGroup;
                (oIG as API.Core.UIUDOBean).LoadFromForm(oForm);
                string code = oIG.U_GGrpCode;

                // Opens the target form through its menu, puts it in find mode, enters the code
                // and clicks item "1" to run the search.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                SAPbouiCOM.Form f = ConnectionHolder.Application.Forms.ActiveForm;
                f.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                (f.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = code;
                f.Items.Item("1").Click(BoCellClickType.ct_Regular);
                // Cancels the default handling of the press so only this navigation happens.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            try
            {
                // "Load" acts as a countdown: a value of 2 cancels the next two matrix loads,
                // storing 1 and then 0, after which loads proceed; a non-numeric value throws, is
                // ignored and lets the load proceed.
                int cpanel = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (cpanel > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (cpanel - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repaints during the round-trip; the finally block unfreezes
                    // even when loading fails.
                    oForm.Freeze(true);
                    IItemGroup oIG = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemGroup) as IItemGroup;
                    (oIG as API.Core.UIUDOBean).LoadFromForm(oForm);
                    (oIG as API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception error)
                {
                    // Errors are shown on the status bar instead of propagating out of the event.
                    ConnectionHolder.Application.StatusBar.SetText(error.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally { oForm.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string oPath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                // The default size is read from the form XML under the current working directory.
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + oPath, "DORBEFEN_OIGroup_"),
                    width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + oPath, "DORBEFEN_OIGroup_");

                // A zero height or width, or any exception while reading, falls back to height 330
                // and width 520.
                if (height == 0 || width == 0) rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events that are not the initialization one; the flag is
            // then cleared so every later resize applies.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, "Rect");
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oChoice = itemEvent.CFL_Event;
            // A cancelled choose-from-list has no selection and changes nothing.
            if (oChoice.SelectedObjects == null)
                return;
            if (oChoice.ChooseFromListUID == "CFL_1")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // Only the first selected row is used: U_GrpCode goes into the document's
                    // U_GGrpCode, and U_GrpName into the "GroupName" user data source.
                    string sDocEntry = oChoice.SelectedObjects.GetValue("U_GrpCode", 0),
                           sDocProgrVal = oChoice.SelectedObjects.GetValue("U_GrpName", 0);

                    IItemGroup oIG = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemGroup) as IItemGroup;
                    (oIG as API.Core.UIUDOBean).LoadFromForm(oForm);
                    oIG.U_GGrpCode = sDocEntry;
                    (oIG as API.Core.UIUDOBean).LoadToForm(oForm);
                    FormTools.SetUDSValue(oForm, "GroupName", sDocProgrVal);
                    // Switching to update mode marks the change for saving; add mode is kept so a
                    // new record is still created.
                    if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            return;
        }

        /// <summary>
        /// Only forms of type DORBEFEN_OIGroup are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) { return itemEvent.FormTypeEx == "DORBEFEN_OIGroup"; }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
