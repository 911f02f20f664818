/*
 * Handles UI events for forms of type "DORBEFEN_OIPhra". It skips matrix loads while a "Load"
 * counter is positive, and opens a related form in find mode from a link button. After a
 * validation or a choose-from-list pick it round-trips the form through an item phrase document,
 * and it resizes a rectangle item. Each time, a fresh document comes from the factory, is filled
 * with LoadFromForm, is optionally changed, and is written back with LoadToForm. OnFormLoadAfter
 * must run before a resize is applied so that rectangleResizer exists.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler() : base()
        {
            // Starting true makes the first resize event after construction skip the rectangle
            // resize.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>()
            {
                ItemPhrasesForm.Controls.PhCodeETB
            };
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source is a countdown: while it is positive, each
                // before-load event is cancelled and the count drops by one, so a value of 2
                // cancels the next two loads. A missing source or a non-numeric value throws, the
                // error is swallowed, and the load goes ahead.
                int loaded = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loaded > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loaded - 1).ToString();
                }
            }
            catch
            { }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form form = itemEvent.CurrentForm;
                // The group code is read by loading the current form's values into a new item
                // phrase document.
                IItemPhrase itemPhr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ppOIPhra) as IItemPhrase;
                (itemPhr as API.Core.UIUDOBean).LoadFromForm(form);
                String groupCode = itemPhr.U_GrpCode;
                // Activating the menu opens the target form, and the active form is then assumed
                // to be that new form. It is put in find mode, "oprCodBox" is filled and "1" is
                // clicked to run the search. Bubbling is stopped so the original press goes no
                // further.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                Form f = ConnectionHolder.Application.Forms.ActiveForm;
                f.Mode = BoFormMode.fm_FIND_MODE;
                (f.Items.Item("oprCodBox").Specific as EditText).Value = groupCode;
                f.Items.Item("1").Click(BoCellClickType.ct_Regular);
                SetBubbleEvent(false);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in an item listed in ItemsToValidate triggers the round trip.
            // Freezing hides intermediate redraws, errors go to the status bar, and finally always
            // unfreezes.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ppOIPhra) as IItemPhrase;
                    (itemPhr as API.Core.UIUDOBean).LoadFromForm(form);
                    (itemPhr as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // The default size is read from the form XML. If either dimension is 0, or reading
                // throws, the fallback size of 330 by 520 is used.
                int heigth = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", @"DORBEFEN_OIPhra_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", @"DORBEFEN_OIPhra_");
                if (heigth == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(heigth, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The resize is applied only after the action, and only when the flag is false. The
            // flag is then cleared, so only the first resize after a load or construction is
            // skipped.
            if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // A closed list with no selection returns here without touching the form.
            if (cflEvent.SelectedObjects == null) return;
            if (cflEvent.ChooseFromListUID == "CFL_1")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Only the first selected row is used. Loading from the form first keeps the
                    // other fields, so only U_GrpCode changes. There is no catch here, so errors
                    // propagate, but the form is still unfrozen.
                    var grpCode = (string)cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    IItemPhrase itemPhrase = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ppOIPhra) as IItemPhrase);
                    (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    itemPhrase.U_GrpCode = grpCode;
                    (itemPhrase as API.Core.UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx matches the enabled type.
            return (itemEvent.FormTypeEx == "DORBEFEN_OIPhra");
        }
    }
}
