/*
 * Handles item events on the item phrase form. Matrix loads are held back while a "Load" counter
 * on the form is above zero. Pressing the group link opens another form and searches it for the
 * current group code. When the phrase code changes or a group is picked from a list, the form is
 * reloaded through an item phrase object. OnFormLoadAfter builds a resizer with default dimensions
 * and sets isFormResizedForInitialization, and OnFormResizeAfter reads that flag to skip the first
 * resize after a load.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.ItemPhrase;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.Core.Connection;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
    using SAPbobsCOM;
    using IItemPhrase = CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
    /// <summary>
    /// Receives item events only for forms of type "DORBEFEN_OIPhra"; HandleEvent applies the same
    /// type check.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler() : base()
        {
            // Starts true so the first resize after construction does not use rectangleResizer,
            // which is only assigned in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Only the phrase code field triggers the reload in OnValidateAfter.
            this.ItemsToValidate = new List<string> { ItemPhrasesForm.Controls.PhCodeETB };
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the form that raised the event, so the counter that is checked belongs to
            // that form.
            var form = itemEvent.CurrentForm;
            try
            {
                // A missing or non-numeric "Load" value throws into the empty catch, and the
                // matrix loads normally. With "2", this load and the next are blocked, and the
                // third goes through.
                var p = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (p > 0)
                {
                    // Each blocked load lowers the counter by one until it reaches zero.
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (p - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;
                    // The empty item phrase is filled from the form, so the group code includes
                    // unsaved edits.
                    var itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    string codeGroup = itemPhrase.U_GrpCode;
                    // The form opened by this menu is then taken to be the active form.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var frm = ConnectionHolder.Application.Forms.ActiveForm;
                    // In find mode, setting the code and clicking "1" searches for that group
                    // rather than adding a record.
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)frm.Items.Item("oprCodBox").Specific).Value = codeGroup;
                    frm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    // Stops the default handling of the link press after the search has run.
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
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
            catch (System.Exception)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged keeps the reload from running when the field is left without an
                // edit.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds back repaints during the round trip, and the finally
                        // block unfreezes the form even when loading fails.
                        form.Freeze(true);
                        // Loading the form into the object and back writes the object's view of
                        // the data onto the form.
                        var itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPhrase) as IItemPhrase;
                        (itemPhrase as UIUDOBean).LoadFromForm(form);
                        (itemPhrase as UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception ex)
                    {
                        // Errors go to the status bar instead of being rethrown, so a failed
                        // reload does not stop the event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight, defaultWidth;
                try
                {
                    // Both defaults come from the form XML under the current directory, looked up
                    // by the form type prefix.
                    defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    // A zero from either lookup, or any exception, falls back to height 330 and
                    // width 520.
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
                // Makes the resize event that follows this load skip the rectangle.
                this.isFormResizedForInitialization = true;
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
                // After a load, the first resize only clears the flag, and later resizes rescale
                // the rectangle.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { ItemPhrasesForm.Controls.Rectangle });
                }
                // Cleared on every call, including before-action events, so only one event is
                // skipped.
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
                var chooseFromListEvent = itemEvent.CFL_Event;
                // With no selection, the form is left unchanged.
                if (chooseFromListEvent.SelectedObjects == null)
                    return;
                if (chooseFromListEvent.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row's U_GrpCode is used.
                        var itemGroupCode = (string)chooseFromListEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        var itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPhrase) as IItemPhrase;
                        (itemPhrase as UIUDOBean).LoadFromForm(form);
                        // Set after loading from the form, so only the group code changes and
                        // other edits are kept.
                        itemPhrase.U_GrpCode = itemGroupCode;
                        (itemPhrase as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
