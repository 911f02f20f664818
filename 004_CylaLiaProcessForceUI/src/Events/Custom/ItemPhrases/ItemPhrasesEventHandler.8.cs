/*
 * Handles UI events for item phrase forms, identified in HandleEvent by form type
 * "DORBEFEN_OIPhra". On form load it reads default dimensions from the form XML and builds a
 * resizer; the first resize after construction or load is skipped, and later ones call it. Edits
 * to the phrase code and choose-from-list picks both read the form into a fresh item phrase
 * document, optionally change it, and write it back while the form is frozen. A link button opens
 * another form in find mode, searching by the current group code. A "Load" counter on the form
 * suppresses matrix loads while it is positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using Forms = CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]

    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starts true so the first resize event is not passed to the resizer;
            // OnFormResizeAfter clears it after that event.
            isFormResizedForInitialization = true;
            // Only changes to the phrase code edit box trigger the form reload in OnValidateAfter.
            ItemsToValidate = new List<string>() { ItemPhrasesForm.Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The "Load" user data source holds a count of matrix loads to suppress; if it
                    // is missing or not numeric, the exception is caught and the load goes ahead.
                    var val = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (val > 0)
                    {
                        // It is so for previous or next - by default the form will be loaded - we can prevent loading again
                        SetBubbleEvent(false);
                        // Counts down one per suppressed load: with 2 stored, two loads are
                        // cancelled (2→1→0) and the third runs.
                        form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                    }
                }
                catch { }

            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Only the group code link button is handled; other presses bubble normally.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;
                    // The group code is taken from a document filled from the form, not read
                    // directly from a control.
                    IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    var uid = itemPhrase.U_GrpCode;

                    // Activating the menu opens the target form as the active form, which the next
                    // line relies on.
                    Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var sapBoFormToFind = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode must be set before the value is written so that pressing item "1"
                    // searches by that group code.
                    sapBoFormToFind.Mode = BoFormMode.fm_FIND_MODE;
                    (sapBoFormToFind.Items.Item("oprCodBox").Specific as EditText).Value = uid;
                    sapBoFormToFind.Items.Item("1").Click();
                    // Cancels the default link action, since the target form has already been
                    // opened and searched.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception) { throw; }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged limits the reload to real edits, not leaving the field unchanged.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    {
                        try
                        {
                            // Freezing stops repaints during the round trip; the finally block
                            // unfreezes even when loading fails, and failures go to the status bar
                            // instead of propagating.
                            form.Freeze(true);

                            // The form is read into a fresh document and written straight back, so
                            // the form shows the document's values after the phrase code change.
                            IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                            (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                            (itemPhrase as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception exception)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default size comes from the form XML under the current directory; if either
                    // value is 0, or reading throws, the 330 by 520 fallback is used.
                    int initHeight = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int initWidth = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                    if (initHeight == 0 || initWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(initHeight, initWidth);
                }
                catch (Exception exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Re-arms the flag so the resize event that follows loading is skipped.
                isFormResizedForInitialization = true;
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Trace: after load the flag is true, so the first resize is skipped and the flag
                // becomes false; the next after-action resize calls Resize.
                if (!itemEvent.BeforeAction && (isFormResizedForInitialization == false))
                {
                    Form form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception exception) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // No selected objects means nothing was picked, so the form is left as it is.
                if (cflEvent.SelectedObjects == null)
                {
                    return;
                }
                if (cflEvent.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row is used; any further rows are ignored.
                        string grpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);

                        IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra);
                        (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                        // Only the group code is replaced; all other fields are written back as
                        // they were read from the form.
                        itemPhrase.U_GrpCode = grpCode;
                        (itemPhrase as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exception) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx matches exactly.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
