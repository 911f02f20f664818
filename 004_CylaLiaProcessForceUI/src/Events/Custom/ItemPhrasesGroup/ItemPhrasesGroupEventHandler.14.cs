/*
 * Handles UI events for forms of type DORBEFEN_ItemPhGrp. While a "Load" counter in the form's
 * user data sources is positive, it blocks matrix loads. When a listed item changes, it passes the
 * form through an item phrase group document, and it keeps the "oprRect" item sized to the form.
 * OnFormLoadAfter builds the resizer and sets isFormResizedForInitialization, which makes
 * OnFormResizeAfter skip the next resize and then clear the flag.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public ItemPhrasesGroupEventHandler()
        {
            // Starting true means the first resize event after construction also skips the resize
            // call.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter does nothing until item UIDs are added to it.
            ItemsToValidate = new List<string>();
        }

        #endregion

        #region Event Handler

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A missing data source or a non-numeric value falls into the empty catch, and the
                // load goes ahead. For example, Load "2" blocks this load and stores "1"; the next
                // load is blocked and "0" is stored; the third load goes through.
                var gridLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (gridLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (gridLoad - 1).ToString();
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
            if (itemEvent.ItemChanged == true)
            {
                if (ItemsToValidate.Contains(itemEvent.ItemUID) == true)
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The document is created empty, filled from the form, and then written
                        // back to it, so the form's fields are refreshed from the document's
                        // state.
                        API.Documents.ItemPhraseGroup.IItemPhraseGroup itemPhraseGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITPH) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                        (itemPhraseGroup as API.Core.UIUDOBean).LoadFromForm(form);
                        (itemPhraseGroup as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Runs on failure too, so the form is not left frozen after an error.
                        form.Freeze(false);
                    }
                }
            }
        }
        
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A zero from either lookup counts as missing, and 330 by 520 is used instead, the
                // same as when reading the file throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            this.isFormResizedForInitialization = true;
        }
       
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "oprRect" });
                }
            }
            // Cleared on every resize event, before or after action, so only the first event after
            // load or construction is skipped.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx matches exactly are routed to this handler.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }


        #endregion
    }
}
