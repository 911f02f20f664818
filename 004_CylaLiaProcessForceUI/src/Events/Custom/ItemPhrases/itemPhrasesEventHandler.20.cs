/*
 * Handles item events on the DORBEFEN_OIPhra form. It skips matrix loads counted in the Load user
 * data source, opens the group form from the group link, and refreshes the form when the phrase
 * code changes or a group is picked in choose-from-list CFL_1. It also resizes the Rectangle item.
 * The resize logic depends on call order. The constructor and OnFormLoadAfter set
 * isFormResizedForInitialization, so the first resize only clears the flag. Later resizes use the
 * rectangleResizer that OnFormLoadAfter builds. Most other handlers fill an item-phrase document
 * from the form, change it, and write it back.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            this.isFormResizedForInitialization = true;
            // Only the phrase code text box triggers the document refresh in OnValidateAfter.
            this.ItemsToValidate = new List<string> { ItemPhrasesForm.Controls.PhCodeETB};
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Convert.ToInt32 throws when Load is missing or not numeric, and the empty catch
                // then lets the matrix load go ahead. Each positive value cancels one load and
                // decreases the count by 1, so 4 cancels four loads and the fifth proceeds.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load-1).ToString();
                }
            }
            catch
            {

            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The group link is handled here, in the before event, so the standard link action can
            // be cancelled at the end.
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form form = itemEvent.CurrentForm;
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                var grpGroup = itemPhrase.U_GrpCode;
                // Activating menu DORBEFEN_36 opens a form that becomes the active form. That form
                // is switched to find mode, given the phrase's U_GrpCode in oprCodBox, and its
                // item 1 is clicked to run the search.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                var listFormular = ConnectionHolder.Application.Forms.ActiveForm;
                listFormular.Mode = BoFormMode.fm_FIND_MODE;
               
                (listFormular.Items.Item("oprCodBox").Specific as EditText).Value = grpGroup;
                listFormular.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                // Cancels the original press so only the custom navigation happens.
                SetBubbleEvent(false); 
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged keeps the form from being reloaded when focus leaves an unchanged field.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    (itemGroup as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // Errors are only shown on the status bar; the validation itself is not
                    // cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // The default size is read from the form XML under the current directory. A zero
                // height or width, or any exception while reading, falls back to 330 by 520.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Setting the flag makes the resize that follows loading only clear it instead of
            // resizing.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);
            }
            // The flag is cleared on every call, so only the first resize after construction or
            // load is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event; 
            // A null SelectedObjects means nothing was chosen, so the form is left unchanged.
            if (oCFLEvento.SelectedObjects == null)
                return;

 
            string sCFL_ID = oCFLEvento.ChooseFromListUID;

            if (sCFL_ID == "CFL_1")
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // Only the first selected row's U_GrpCode is used.
                    string NewValue = oCFLEvento.SelectedObjects.GetValue("U_GrpCode", 0);

                    // The document is filled from the form, its group code replaced, and written
                    // back. There is no catch, so errors reach the caller after the form is
                    // unfrozen.
                    IItemPhrase grpGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (grpGroup as UIUDOBean).LoadFromForm(oForm);
                    grpGroup.U_GrpCode = NewValue;

                    (grpGroup as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact string match on the form type limits these handlers to the item-phrase form.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
