/*
 * Handles item events for the item phrases form: it counts down and cancels matrix loads, opens a
 * group form from a link button, refreshes the form after the phrase code changes, applies a
 * chosen group code and resizes a rectangle control. Most data changes follow one path: an item
 * phrase document bean is created from the factory, filled from the form with LoadFromForm,
 * changed if needed, and written back with LoadToForm. Resizing depends on OnFormLoadAfter
 * building rectangleResizer before OnFormResizeAfter uses it. A shared flag makes the first resize
 * after construction or load be skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is ignored, and only the phrase code edit
        /// box is checked in OnValidateAfter.
        /// </summary>
        public itemPhrasesEventHandler() : base()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string> { ItemPhrasesForm.Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source holds a count of matrix loads still to block,
                    // for example "2" cancels the next two loads (leaving 1, then 0) and lets the
                    // third through.
                    int rows = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (rows > 0)
                    {
                        // Cancelling the bubble stops the matrix load, and the counter is then
                        // reduced by one.
                        this.SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (rows - 1).ToString();
                    }
                }
                catch {}
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group code link button is handled here, and other pressed items pass
                // through.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form oForm = itemEvent.CurrentForm;
                    API.Documents.ItemPhrase.IItemPhrase oDoc = (UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase);
                    (oDoc as API.Core.UIUDOBean).LoadFromForm(oForm);
                    // The group code is read from the document bean filled from the current form,
                    // not directly from a form item.
                    string groupCode = oDoc.U_GrpCode;
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();

                    // The form opened by the menu is taken as the active form, so this depends on
                    // the menu activation making it active.
                    Form oFormFrase = ConnectionHolder.Application.Forms.ActiveForm;
                    oFormFrase.Mode = BoFormMode.fm_FIND_MODE;
                    (oFormFrase.Items.Item("oprCodBox").Specific as EditText).Value = groupCode;
                    // The target form is first put in find mode and given the code, and then item
                    // "1" is clicked so the search runs with that code.
                    oFormFrase.Items.Item("1").Click();

                    // Cancelling the bubble keeps the default link behaviour from running as well.
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    // Only items listed in ItemsToValidate, which here is the phrase code box,
                    // cause a refresh.
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        Form oForm = itemEvent.CurrentForm;
                        try
                        {
                            oForm.Freeze(true);
                            // Reading the form into the bean and writing it straight back lets the
                            // bean reload dependent values onto the form.
                            API.Documents.ItemPhrase.IItemPhrase oDoc =
                                (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase);
                            (oDoc as API.Core.UIUDOBean).LoadFromForm(oForm);
                            (oDoc as API.Core.UIUDOBean).LoadToForm(oForm);
                        }
                        catch (Exception ex)
                        {
                            // Errors from the refresh are shown in the status bar and not
                            // rethrown, so validation of the field still completes.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            // Unfreezing in finally keeps the form from staying frozen when the
                            // refresh fails.
                            oForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML definition under the current
                    // directory.
                    int height = RectangleResizer.GetDefaultHeight(
                       Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int width = RectangleResizer.GetDefaultWidth(
                           Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    // A zero height or width from the XML is treated as missing, and 330 by 520 is
                    // used instead, the same fallback as when reading the XML throws.
                    if (height == 0 || width == 0) { this.rectangleResizer = new RectangleResizer(330, 520); }
                    else { this.rectangleResizer = new RectangleResizer(height, width); }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
             
                this.isFormResizedForInitialization = true;     // Na czas pierwszego eventu Resize 
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing happens only after the action and once the first resize after load has
                // been skipped, because rectangleResizer is built in OnFormLoadAfter.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(oForm, new string[1] { ItemPhrasesForm.Controls.Rectangle });
                }
                // The flag is cleared on every resize event, so only the first one is skipped.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                // A null selection means the list was closed without a choice, so nothing changes.
                if (oCFLEvent.SelectedObjects == null)
                    return;

                string cflKey = oCFLEvent.ChooseFromListUID;
                if (cflKey == "CFL_1")
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        // Only the first selected row (index 0) is used, even if more rows are
                        // selected.
                        string taxGroupCode = oCFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        API.Documents.ItemPhrase.IItemPhrase oDoc =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase);
                        (oDoc as API.Core.UIUDOBean).LoadFromForm(oForm);
                        // The chosen group code is set on the bean and then written back to the
                        // form, so the form's other fields are kept.
                        oDoc.U_GrpCode = taxGroupCode;
                        (oDoc as API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler reacts only to forms whose FormTypeEx is exactly "DORBEFEN_OIPhra".
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }

    }
}
