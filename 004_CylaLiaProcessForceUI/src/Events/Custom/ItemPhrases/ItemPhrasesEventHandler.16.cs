/*
 * Handles SAP Business One UI item events for the "DORBEFEN_OIPhra" form, which edits an item
 * phrase record through a UDO bean. Several handlers share one round trip: they create an empty
 * IItemPhrase from the factory, load it from the form, may change a field, and write it back
 * inside a form freeze. Pressing "grpCodLnk" opens another form from a menu and runs a find on the
 * group code read from the bean. A RectangleResizer is sized on form load from the form XML or
 * from fallback sizes, and it resizes the "Rectangle" control on later resizes. A flag skips the
 * first resize after load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// This is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Set to true so that OnFormResizeAfter skips the first resize event after
            // construction and then clears the flag.
            this.isFormResizedForInitialization = true;
            // Only the phrase code edit box is listed, so OnValidateAfter ignores changes to any
            // other item.
            this.ItemsToValidate = new List<string>()
            {
                ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form Form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The "Load" user data source works as a counter. While it is positive, each
                    // matrix load is suppressed and the counter goes down by one. For example, a
                    // value of 2 blocks the next two loads and lets the third through. Any read or
                    // parse failure is swallowed, so the load goes ahead.
                    int l = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (l > 0)
                    {
                        SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (l - 1).ToString();
                    }
                }
                catch { }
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
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form Form = itemEvent.CurrentForm;
                    // The bean starts empty and is filled from the current form, so U_GrpCode
                    // holds the on-screen value even if it is unsaved.
                    IItemPhrase ItemPhraseUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemPhrases) as IItemPhrase;
                    (ItemPhraseUDO as UIUDOBean).LoadFromForm(Form);

                    string GroupPhraseCodeC1 = ItemPhraseUDO.U_GrpCode;

                    // Activating the menu opens the target form, which then becomes ActiveForm;
                    // the next line relies on this order.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    SAPbouiCOM.Form AFrm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before "oprCodBox" is filled, so that clicking item "1"
                    // searches for that group code.
                    AFrm.Mode = BoFormMode.fm_FIND_MODE;
                    (AFrm.Items.Item("oprCodBox").Specific as EditText).Value = GroupPhraseCodeC1;
                    AFrm.Items.Item("1").Click();
                    // This keeps the press from going on to the phrase form's default handling.
                    SetBubbleEvent(false);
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
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs only when the value really changed and the item is in ItemsToValidate.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form Form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while it reloads, and the finally block always
                        // unfreezes it, even after an error.
                        Form.Freeze(true);
                        // The form values pass through the bean and straight back, so the form
                        // shows the bean's view of them.
                        IItemPhrase _itemphrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemPhrases) as IItemPhrase;
                        (_itemphrase as UIUDOBean).LoadFromForm(Form);
                        (_itemphrase as UIUDOBean).LoadToForm(Form);
                    }
                    catch (Exception exc)
                    {
                        // Errors in the reload are shown on the status bar, not rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        Form.Freeze(false);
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
                    // The default height and width are read from the form's XML file under the
                    // working directory, keyed by "DORBEFEN_OIPhra_". If either one is 0, or
                    // reading throws, the fixed sizes 330 (height) and 520 (width) are used.
                    int height = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml"), "DORBEFEN_OIPhra_");
                    int width = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml"), "DORBEFEN_OIPhra_");
                    if (width == 0 || height == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // The flag is set again so that the resize which follows load leaves the rectangle
                // alone.
                this.isFormResizedForInitialization = true;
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
                // Only after-action events resize, and only while the flag is clear. The flag is
                // cleared on each call, so exactly one event is skipped after a load.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form Form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(Form, ItemPhrasesForm.Controls.Rectangle);
                }
                this.isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                // The handler exits when nothing was selected or when the list is not "CFL_1".
                if (chooseFromListEvent.SelectedObjects == null)
                {
                    return;
                }
                string choosedFromListId = chooseFromListEvent.ChooseFromListUID;
                if (choosedFromListId != "CFL_1")
                {
                    return;
                }
                Form Form = itemEvent.CurrentForm;
                try
                {
                    Form.Freeze(true);

                    // Only the first selected row is used. Its U_GrpCode replaces the bean's group
                    // code, and the other values loaded from the form are written back unchanged.
                    string GroupPhraseCode = chooseFromListEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    IItemPhrase ItemPhraseUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemPhrases) as IItemPhrase;
                    (ItemPhraseUDO as UIUDOBean).LoadFromForm(Form);
                    ItemPhraseUDO.U_GrpCode = GroupPhraseCode;
                    (ItemPhraseUDO as UIUDOBean).LoadToForm(Form);
                }
                finally
                {
                    Form.Freeze(false);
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
            try
            {
                // Only events whose extended form type is "DORBEFEN_OIPhra" are accepted.
                return (itemEvent.FormTypeEx == "DORBEFEN_OIPhra");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
