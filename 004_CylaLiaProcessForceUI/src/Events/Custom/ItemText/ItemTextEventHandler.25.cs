/*
 * Handles SAP Business One UI events for forms whose FormTypeEx is "DORBEFEN_IText". It opens the
 * group master data form from a link, fills or clears the group code and name, re-syncs edited
 * fields, holds back matrix loads, and resizes the "Rect" item. Most handlers follow one pattern:
 * create an empty item-text document from the factory, copy form values into it with LoadFromForm,
 * optionally change it, then write it back with LoadToForm, all while the form is frozen.
 * OnFormLoadAfter builds the resizer and sets isFormResizedForInitialization, which makes
 * OnFormResizeAfter skip the next resize event.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Base;
    using CylaLia.ProcessForce.API.Documents.ItemText;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using UI.Events.Helpers;

    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set by the constructor and by every form load, and cleared by the next resize event, so
        /// exactly one resize after each load is skipped.
        /// </summary>
        private bool isFormResizedForInitialization;
        /// <summary>
        /// Built in OnFormLoadAfter and used by OnFormResizeAfter to resize the "Rect" item.
        /// </summary>
        private RectangleResizer rectangleResizer;

        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            // OnValidateAfter re-syncs only items whose UIDs are in this list, so it starts with
            // none.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both paths below cancel the press with SetBubbleEvent(false), so the default
                // action of "grpCodLnk" never runs. The group form opens only when the document
                // read from the form has a group code.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText);
                    (itemText as UIUDOBean).LoadFromForm(form);

                    if (string.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        // With no group code there is nothing to open, so the press is just
                        // cancelled.
                        SetBubbleEvent(false);
                        return;
                    }

                    FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the application's active form, not itemEvent.CurrentForm.
            Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // "Load" works as a countdown of loads to cancel. With "2", this load is cancelled
                // and the value becomes "1", the next load is cancelled and it becomes "0", and
                // the third load goes through. If the data source is missing or its value can't be
                // converted, the exception is swallowed and the load proceeds.
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }
            }
            catch
            {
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

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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
                // Only changed items that appear in ItemsToValidate are round-tripped through the
                // document. Doing so rewrites every field the document maps from its own current
                // values.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing during the round trip. The finally
                        // block always unfreezes it, and errors go to the status bar instead of
                        // propagating.
                        form.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(form);
                        (itemText as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    // The "grpCodCmb" item is read as an EditText. Only a blank value is handled
                    // here; non-blank codes are set through the choose-from-list in
                    // OnChooseFromListAfter.
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        // Clearing both the displayed "GroupName" and the document's U_GrpCode
                        // keeps the name and the stored code in step once the code is blanked.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                        try
                        {
                            form.Freeze(true);
                            IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                            (itemText as UIUDOBean).LoadFromForm(form);
                            itemText.U_GrpCode = "";
                            (itemText as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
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
                    // Both dimensions are read from the form definition XML under the current
                    // directory. If either comes back 0, or reading throws, the fallback is 330
                    // high by 520 wide.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (defaultHeight != 0 && defaultWidth != 0)
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Makes the next resize event, the one the initial form layout raises, skip
                // resizing.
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
                // Resizes only on after-action events once the post-load skip is used up. For
                // example, after a load the first resize does nothing and clears the flag, and
                // later resizes adjust "Rect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }

                // This is cleared on every event, before-action ones included, so whichever resize
                // event comes first after a load uses up the skip.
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
                SAPbouiCOM.ChooseFromListEvent cfl = itemEvent.CFL_Event;
                // A cancelled choose-from-list has no selection, so the method returns before
                // freezing the form.
                if (cfl.SelectedObjects == null)
                {
                    return;
                }

                Form form = itemEvent.CurrentForm;
                // Freeze is called outside the try, so the finally unfreezes only a form that was
                // actually frozen.
                form.Freeze(true);
                try
                {
                    string chooseFromListUID = cfl.ChooseFromListUID;
                    if (chooseFromListUID == "CFL_1")
                    {
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText);
                        (itemText as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row (index 0) is used. Its "Code" becomes the
                        // group code, and its "U_GrpName" fills the display field below.
                        itemText.U_GrpCode = cfl.SelectedObjects.GetValue("Code", 0);
                        (itemText as UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = cfl.SelectedObjects.GetValue("U_GrpName", 0);

                        // A form in OK mode is switched to update mode so the new group counts as
                        // an unsaved change. Other modes, such as add or find, are left as they
                        // are.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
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

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Blanks the displayed group name whenever the form status changes. Any error,
                    // such as a missing "GroupName" data source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "DORBEFEN_IText" are handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
