/*
 * Handles UI events for one custom form type, keeping the form's fields in step with an item
 * phrase document object. Most handlers share one pattern: create an empty document through the
 * factory, fill it from the form with LoadFromForm, optionally change a field, and write it back
 * with LoadToForm. A shared flag, set in the constructor and again at form load, makes the next
 * resize skip the rectangle resizing that later resizes perform. HandleEvent limits all handling
 * to the form type checked there.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starting with the flag set makes the first resize event skip the rectangle resize.
            isFormResizedForInitialization = true;
            // Only a changed phrase code edit box triggers the validate round-trip in
            // OnValidateAfter.
            ItemsToValidate = new List<string>()
            {
                ItemPhrasesForm.Controls.PhCodeETB,
            };
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The "Load" user data source works as a countdown of matrix loads to
                    // suppress. If it is missing or not numeric, the exception is swallowed and
                    // the load proceeds.
                    var x = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // For example, "2" cancels this load and stores "1", the next load is
                    // cancelled and stores "0", and the load after that runs normally.
                    if (x > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (Convert.ToInt32(x) - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing the group code link opens another form in find mode, searched by the
                // group code currently shown on this form.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;
                    API.Documents.ItemPhrase.IItemPhrase doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)doc).LoadFromForm(form);

                    // The group code is read through the document filled from the form rather than
                    // from a control.
                    var grp = doc.U_GrpCode;

                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();

                    // After the menu is activated, the active form is taken as the one to search
                    // in, so this must follow Activate.
                    var f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    f.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (f.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = grp;

                    // Item "1" is pressed only after find mode and the search value are set, so
                    // the search runs with that criterion.
                    f.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);

                    // Cancelling the event stops the default link behaviour once the search form
                    // has been handled.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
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
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions are needed, so a validate event on an unchanged value or another
                // item does nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing while the document is read and written
                        // back, and the finally block always unfreezes it, even when loading
                        // fails.
                        form.Freeze(true);
                        API.Documents.ItemPhrase.IItemPhrase doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)doc).LoadFromForm(form);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)doc).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        // Errors here are shown in the status bar and not rethrown, so the user
                        // can keep editing.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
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
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    // A zero height or width from the form definition file is treated as missing
                    // and the 330 by 520 default is used. The same default applies if reading the
                    // file throws.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag at load makes the first resize after loading skip the rectangle
                // resize.
                isFormResizedForInitialization = true;
            }
            catch (Exception exc)
            {

                throw;
            }

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resize events resize the rectangle, and only when the flag is
                // clear.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);

                }
                // The flag is cleared on every resize, so only one resize is skipped after
                // construction or load.
                isFormResizedForInitialization = false;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_Event = itemEvent.CFL_Event;
                // No selection, as when the list is closed without choosing, leaves the form
                // unchanged.
                if (cfl_Event.SelectedObjects == null) return;
                if (cfl_Event.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;

                    try
                    {
                        form.Freeze(true);
                        // Only the group code of the first selected row, index 0, is used.
                        string grp = cfl_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                        API.Documents.ItemPhrase.IItemPhrase doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)doc).LoadFromForm(form);
                        // The chosen group is set after LoadFromForm, so it replaces the value the
                        // form had when written back. Unlike validation, exceptions here are not
                        // shown in the status bar but propagate.
                        doc.U_GrpCode = grp;
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)doc).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for forms whose extended type matches the one in the class
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }

    }
}
