/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_OIPhra", which HandleEvent checks.
 * Several handlers copy the form into an empty item-phrase UDO bean and write it back: to refresh
 * after the phrase code changes, or to set the group code chosen in CFL_1. The group-code link
 * opens the group form and searches it for that code. Resizing relies on shared state:
 * OnFormLoadAfter builds rectangleResizer and sets isFormResizedForInitialization so the next
 * resize is skipped, and OnFormResizeAfter clears that flag.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent(UdoName: "DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler() : base()
        {
            // Starts true so a resize that arrives before OnFormLoadAfter has built
            // rectangleResizer is skipped.
            this.isFormResizedForInitialization = true;
            // Only a change to the phrase code field makes OnValidateAfter rebuild the form.
            ItemsToValidate = new List<string>() { ItemPhrasesForm.Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // "Load" counts matrix loads still to be cancelled: with "2", this load is blocked
                // and the value becomes "1", the next is blocked and it becomes "0", and the third
                // goes ahead. A missing or non-numeric value throws, the empty catch swallows it,
                // and the load proceeds.
                int loadcount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadcount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadcount - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                var form = itemEvent.CurrentForm;
                // The bean has an empty key and is filled from the form, so it holds the group
                // code currently shown, even if unsaved.
                IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPHRA) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);

                var grpCode = itemPhrase.U_GrpCode;
                // Activating the menu opens the group form, which then becomes the active form
                // read on the next line.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                Form groupForm = ConnectionHolder.Application.Forms.ActiveForm;
                groupForm.Mode = BoFormMode.fm_FIND_MODE;
                (groupForm.Items.Item("oprCodBox").Specific as EditText).Value = grpCode;
                // In find mode, clicking item "1" runs the search for the code just entered.
                groupForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                // Cancels the link's default handling, since the group form has already been
                // opened here.
                SetBubbleEvent(false);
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
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from repainting between the load and the write-back,
                    // and finally unfreezes it even when the bean throws.
                    form.Freeze(true);
                    IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPHRA) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    (itemPhrase as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors go to the status bar instead of propagating, so the validate event
                    // still completes.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var resizedHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                var resizedWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                // A zero height or width read from the form XML falls back to 330 by 520.
                if (resizedHeight == 0 || resizedWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(formDefaultHeight: 330, formDefaultWidth: 520);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(formDefaultHeight: resizedHeight, formDefaultWidth: resizedWidth);
                }
            }
            catch (Exception)
            {
                // Any failure reading the XML also falls back to the same default size.
                this.rectangleResizer = new RectangleResizer(formDefaultHeight: 330, formDefaultWidth: 520);
            }

            // Set again so the resize that follows loading is not applied to the rectangle.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the after-action phase resizes the rectangle.
            if (!itemEvent.BeforeAction)
            {
                if (!this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);
                }
            }

            // Cleared after every resize event, so only the first resize after construction or
            // load is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // With no selection there is no group code to apply.
            if (cflEvent.SelectedObjects == null)
            {
                return;
            }
            switch (cflEvent.ChooseFromListUID)
            {
                case "CFL_1":
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row is read, even when several are selected.
                        string grpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPHRA) as IItemPhrase;
                        (itemPhrase as UIUDOBean).LoadFromForm(form);
                        // The chosen group code overrides the value read from the form before the
                        // whole bean is written back.
                        itemPhrase.U_GrpCode = grpCode;
                        (itemPhrase as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
            }
        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
