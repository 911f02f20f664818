/*
 * Handles SAP Business One UI events for item phrase forms, which `HandleEvent` selects by a
 * `FormTypeEx` of "DORBEFEN_OIPhra". On an edit of the phrase code field or a choose-from-list
 * pick, it loads an `IItemPhrase` document from the form, sets the group code for a pick, and
 * writes the document back, keeping the form frozen during that round trip. Pressing "grpCodLnk"
 * opens another form through a menu and searches it in find mode for the current group code. Form
 * load reads a default size from the layout XML to build a `RectangleResizer`. Later resizes
 * stretch the rectangle control, but `isFormResizedForInitialization` makes the first resize after
 * construction or load skip that step.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starts true so the first resize event reaching this handler is ignored, the same as
            // after a form load.
            isFormResizedForInitialization = true;
            // Only the phrase code control triggers the reload done in `OnValidateAfter`; other
            // changed items are ignored.
            ItemsToValidate = new List<string>
            {
                ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The counter is read from whichever form is active, not looked up by `FormUID`.
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" acts as a countdown: while it is positive, each matrix load is
                    // cancelled and the count drops by one, so a value of 2 blocks the next two
                    // loads. A missing data source or a value that does not parse is swallowed by
                    // the empty catch, and the load then goes ahead.
                    var load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);

                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;
                    // The group code is read from this form before the menu call, because
                    // `ActiveForm` refers to the newly opened form afterwards.
                    var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IItemPhrase) as IItemPhrase;
                    ((UIUDOBean)itemPhrase).LoadFromForm(form);
                    var grpCode = itemPhrase.U_GrpCode;
                    // Activating this menu opens the target form, which the next line picks up as
                    // the active form.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var oform = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode must be set before the code is typed into "oprCodBox"; clicking
                    // item "1" then runs the search for that code.
                    oform.Mode = BoFormMode.fm_FIND_MODE;
                    ((EditText)oform.Items.Item("oprCodBox").Specific).Value = grpCode;
                    oform.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    // Cancels the press so the link item's default handling does not also run.
                    SetBubbleEvent(false);
                }
            }
            catch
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
                // `ItemChanged` limits the reload to real edits of a listed control, so a validate
                // with no change leaves the form alone.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Loading the document from the form and straight back rewrites the form
                        // from the document's state; any error is shown briefly in the status bar
                        // instead of being thrown.
                        var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IItemPhrase) as IItemPhrase;
                        ((UIUDOBean)itemPhrase).LoadFromForm(form);
                        ((UIUDOBean)itemPhrase).LoadToForm(form);
                    }
                    catch (Exception Error)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Error.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Runs in `finally` so the form is unfrozen even when the reload fails.
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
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
                    // Both sizes come from the form's layout XML under the working directory; a
                    // missing file or a read error ends in the catch below.
                    var height = RectangleResizer.GetDefaultHeight(
                        $@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml",
                        "DORBEFEN_OIPhra_");
                    var width = RectangleResizer.GetDefaultWidth(
                        $@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml",
                        "DORBEFEN_OIPhra_");

                    // A zero for either size falls back to the fixed 330 by 520, as does any
                    // exception.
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

                // Makes the resize event raised by the load itself skip resizing.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every resize event, so only one event after construction
                // or load is skipped; later after-action events resize the rectangle.
                if (itemEvent.BeforeAction == false && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { ItemPhrasesForm.Controls.Rectangle });
                }

                isFormResizedForInitialization = false;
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
                var cfl_Event = itemEvent.CFL_Event;

                // A closed list with no selection gives null, so the form is left unchanged.
                if (cfl_Event.SelectedObjects == null)
                {
                    return;
                }

                var CFLID = cfl_Event.ChooseFromListUID;
                if (CFLID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row's `U_GrpCode` is used; any further selected
                        // rows are ignored.
                        string code_value = cfl_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                        var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IItemPhrase) as IItemPhrase;
                        ((UIUDOBean)itemPhrase).LoadFromForm(form);
                        itemPhrase.U_GrpCode = code_value;
                        ((UIUDOBean)itemPhrase).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any event from a form of another type is left to other handlers.
                return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
