/*
 * Handles the item property group form ("DORBEFEN_ItemPrpGrp") with four classes. The right-click
 * initializer builds a row context menu for matrix "ipgSubMtx". The context-menu handler copies or
 * deletes rows through MatrixContextMenuManager, and after Find or Add it moves focus to the group
 * code. The data handler checks add, update and delete through an item property group document;
 * after an update it reloads the form and sets "Load" to 1, so the item handler's
 * OnMatrixLoadBefore skips the next matrix load. The item handler refreshes the form on validation
 * and rescales the frame rectangle on resize.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.Connection;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Util;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup {
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") {
                // The form is stored in mForm before the menu runs, so OnMenuClickAfter can set
                // focus on it.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) {
            // Copy adds a row and Delete removes one, each through a fresh group document. Both
            // then dispose the menu and return, so the focus step below is skipped.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Copy) {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete) {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") {
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
            }
        }
    }

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            if (formTypeEx == "DORBEFEN_ItemPrpGrp") {
                Form form = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "ipgSubMtx") {
                    // The matrix collection is initialized lazily on the first right-click and
                    // reused after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // Menu "1280" is passed by ref to InitializeContextMenu together with the form
                    // type and the click info.
                    MenuItem menu = ConnectionHolder.Application.Menus.Item("1280"); // Data
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref menu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {

        }
    }

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler : ApplicationDataEvent {

        public ItemPropertyGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            API.Documents.ItemPropertyGroup.IItemPropertyGroup mItemPropertyGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            mItemPropertyGroup.LoadFromForm(form);
            try {
                // The return value of LoadToFormBeforeAdd decides whether the add goes on; an
                // exception shows an error and cancels it.
                SetBubbleEvent(mItemPropertyGroup.LoadToFormBeforeAdd(form));
            }
            catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            // tempForm and tempUdo are held in fields between Before and After, so
            // OnFormDataUpdateAfter depends on this method having run first for the same form.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            try {
                SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Adding an existing data source throws, and the empty catch lets later updates
                // reuse it.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Set after LoadToForm, so OnMatrixLoadBefore cancels exactly one later matrix load
            // and then counts back to 0.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            API.Documents.ItemPropertyGroup.IItemPropertyGroup mItemPropertyGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            try {
                form.Freeze(true);
                mItemPropertyGroup.LoadFromForm(form);
                // If CanDelete returns false, the deletion is cancelled and ErrorDescription is
                // passed as the message.
                if (!mItemPropertyGroup.CanDelete()) {
                    this.SetBubbleEvent(false, mItemPropertyGroup.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
                return;
            }
            finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                API.Documents.ItemPropertyGroup.IItemPropertyGroup mItemPropertyGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                mItemPropertyGroup.LoadFromForm(form);
                mItemPropertyGroup.LoadToForm(form);
                // After the reload writes values, the form is set to OK mode unless it is in view
                // mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                SetBubbleEvent(false);
            }
            finally {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupEventHandler : ApplicationItemEvent {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;

        public ItemPropertyGroupEventHandler()
            : base() {
            // Starting true means the first resize event after construction leaves the rectangle
            // untouched.
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            try {
                // Same counter as in the item property form: a positive "Load" cancels one load,
                // and a missing or invalid value lets the load run.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0) {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception) {
                //ignore;
                return;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID)) {
                Form form = itemEvent.CurrentForm;
                API.Documents.ItemPropertyGroup.IItemPropertyGroup mItemPropertyGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                try {
                    form.Freeze(true);
                    // LoadFromForm is called here with an extra true argument, unlike the data
                    // handler's calls.
                    mItemPropertyGroup.LoadFromForm(form, true);
                    mItemPropertyGroup.LoadToForm(form);
                }
                catch (Exception ex) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", ex.Message);
                    return;
                }
                finally {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                // The default size is read from the form XML using the "DORBEFEN_ItemPrpGrp_"
                // prefix. A zero height or width, or any exception, falls back to 330×500.
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 500); //default value
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch(Exception) {
                rectangleResizer = new RectangleResizer(330, 500); //default value
            }
            // Set again so the resize that follows loading does not rescale the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            // Only after-action resizes past the first one rescale "ipgSubRct". The flag is
            // cleared on every call, so just one resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "ipgSubRct");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
