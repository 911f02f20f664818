/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_OIPhra". Changes to
 * the phrase code box and choose-from-list picks are round-tripped through an item phrase
 * document: the form is read into the document and written back while the form is frozen. Pressing
 * the group code link opens another form through a menu and searches it for that group code.
 * Resizing uses a RectangleResizer built on form load, and a flag that skips the first resize
 * event after construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starts true so the first resize event after construction leaves the layout alone.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string> { ItemPhrasesForm.Controls.PhCodeETB };
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form BoForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source is a countdown: a value of "2" cancels the next two
                // matrix loads, leaving "1" and then "0". A missing source or a non-numeric value
                // throws, is swallowed, and the load goes ahead.
                int LoadCount = Convert.ToInt32(BoForm.DataSources.UserDataSources.Item("Load").Value);
                if (LoadCount > 0)
                {
                    SetBubbleEvent(false);
                    BoForm.DataSources.UserDataSources.Item("Load").Value = (LoadCount - 1).ToString();
                }
            }
            catch { };
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form BoForm = itemEvent.CurrentForm;
                // The document is filled from the current form so that U_GrpCode holds the group
                // code shown on screen.
                IItemPhrase ItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                (ItemPhrase as UIUDOBean).LoadFromForm(BoForm);
                string MPcode = ItemPhrase.U_GrpCode;
                // Activating the menu opens the target form, and the next line relies on it being
                // the active form.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                Form NewForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Find mode must be set before the code is entered, so that pressing item "1" runs
                // a search for it.
                NewForm.Mode = BoFormMode.fm_FIND_MODE;
                (NewForm.Items.Item("oprCodBox").Specific as EditText).Value = MPcode;
                NewForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                // Cancels the default handling of the link press.
                this.SetBubbleEvent(false);
            }   
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
            => SwitchPanel(ref itemEvent);
       

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the value really changed and the item is listed in ItemsToValidate,
            // which is just the phrase code box.
            if (itemEvent.ItemChanged == true && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form BoForm = itemEvent.CurrentForm;
                try
                {
                    BoForm.Freeze(true);
                    // Reading the form into the document and writing it straight back puts the
                    // document's view of the entered code onto the form.
                    IItemPhrase ItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (ItemPhrase as UIUDOBean).LoadFromForm(BoForm);
                    (ItemPhrase as UIUDOBean).LoadToForm(BoForm);
                }
                catch (Exception e)
                {
                    // Errors are shown on the status bar instead of being rethrown, and the form
                    // is still unfrozen afterwards.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    BoForm.Freeze(false);
                }
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml"), "DORBEFEN_OIPhra_");
                int width = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml"), "DORBEFEN_OIPhra_");

                // A zero height or width from the layout file falls back to 330 by 520. Any
                // exception while reading the file uses the same fallback.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception) { rectangleResizer = new RectangleResizer(330, 520); }
            // Makes the resize event that follows the load skip resizing.
            this.isFormResizedForInitialization = true;
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only after the action and only when the skip flag is off.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form boForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(boForm, new string[] { ItemPhrasesForm.Controls.Rectangle });
            }
            // The flag is cleared on every call, so exactly one resize event is skipped.
            this.isFormResizedForInitialization = false;
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFL = itemEvent.CFL_Event;

            // A null selection, as when the list is closed without a pick, leaves the form
            // unchanged.
            if (oCFL.SelectedObjects == null)
                return;

            String sCFL_ID = ((ChooseFromListEvent)oCFL).ChooseFromListUID;
            if (sCFL_ID == "CFL_1")
            {
                Form BoForm = itemEvent.CurrentForm;


                try
                {


                    BoForm.Freeze(true);

                    // Only the first selected row's group code is used.
                    String mpCode = oCFL.SelectedObjects.GetValue("U_GrpCode", 0);

                    IItemPhrase ItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra);
                    (ItemPhrase as UIUDOBean).LoadFromForm(BoForm);
                    // The picked code replaces the one read from the form before the document is
                    // written back.
                    ItemPhrase.U_GrpCode = mpCode;
                    (ItemPhrase as UIUDOBean).LoadToForm(BoForm);
                }
                finally
                {

                    BoForm.Freeze(false);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of the item phrase form type.
            return (itemEvent.FormTypeEx == "DORBEFEN_OIPhra");
        }
    }
}
