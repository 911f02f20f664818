/*
 * Handles screen events on the item classification form. Pressing the group link opens the linked
 * classification group, and the choose-from-list handler copies a chosen group code into the form.
 * The "Load" user data source, set to 4 by the data event handler after an update, cancels that
 * many matrix loads. OnFormLoadAfter builds the rectangle resizer and sets a flag, so the first
 * resize after a load is skipped and later resizes stretch "ClassRect". Most handlers pass the
 * form through a classification document and write it back.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification {

    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent {
        public ItemClassificationEventHandler() {
            // The flag starts true so that a resize arriving before OnFormLoadAfter is skipped as
            // well.
            this.isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter only reloads the form for item IDs added to this
            // list later.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            var grpCodLnk_ItemUid = "grpCodLnk";
            // Applies only to the "grpCodLnk" item; presses on other items pass through untouched.
            if (itemEvent.ItemUID == grpCodLnk_ItemUid) {
                try {
                    var form = (itemEvent.CurrentForm);
                    var classification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
                    var UDOBean = classification as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    UDOBean.LoadFromForm(form);


                    if (string.IsNullOrEmpty(classification.U_GrpCode)) {
                        // Returning inside try still runs the finally block, so the press is
                        // cancelled even when no group code is set.
                        return;
                    }

                    // Looks up the table code of the group. An empty result means nothing was
                    // found, and no form is opened.
                    var classificationGroupCode = GetGroupCode(classification.U_GrpCode);
                    if (string.IsNullOrEmpty(classificationGroupCode)) {
                        return;
                    }
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", classificationGroupCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ClassificationGroup, false);
                } catch (Exception ex) {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                } finally {
                    // Always cancels the link press, whether the group form opened, was skipped or
                    // threw.
                    this.SetBubbleEvent(false);
                }
            }
        }

        private string GetGroupCode(string grpCode) {
            // Passes an empty string as the first argument, so the lookup rests on the group code
            // alone.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                // Convert.ToInt32 throws on a missing source or a non-numeric value. The empty
                // catch then leaves the matrix load uncancelled.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0) {
                    // For example, Load "2" cancels this load and stores "1". The next load stores
                    // "0", and after that loads proceed.
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            } catch (Exception ex) {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            // Only runs when the field's value actually changed and its ID is listed in
            // ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID)) {
                var form = ((SAPbouiCOM.Form)itemEvent.CurrentForm);
                try {
                    form.Freeze(true);
                    var classification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
                    var ClasificationUDOBean = classification as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    ClasificationUDOBean.LoadFromForm(form);
                    // Reading the form into the document and writing it back lets the document
                    // recompute what it shows after the edit.
                    ClasificationUDOBean.LoadToForm(form);

                } catch (Exception ex) {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                } finally {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                // The default size is read from the form's XML definition under the working
                // directory, using the "DORBEFEN_ItemClass_" prefix.
                var height_classForm = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                var width_classForm = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                // A zero height or width, or any exception below, falls back to a 330 by 520
                // resizer.
                if (height_classForm == 0 || width_classForm == 0) {
                    rectangleResizer = new RectangleResizer(330, 520);
                } else {
                    rectangleResizer = new RectangleResizer(height_classForm, width_classForm);
                }
            } catch (Exception ex) {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Setting the flag makes the next OnFormResizeAfter skip resizing and only clear it.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent) {
            // Resizes "ClassRect" only after the resize has happened and only once the post-load
            // flag has been cleared.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
                var classForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(classForm, new string[] {
                     "ClassRect"
                   });
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent) {
            SAPbouiCOM.ChooseFromListEvent _CFLE = itemEvent.CFL_Event;

            // SelectedObjects is null when the list closes without a choice.
            if (_CFLE.SelectedObjects == null)
                return;

            string uid = _CFLE.ChooseFromListUID;
            if (uid == "CFL_1")
            {

                var form = itemEvent.CurrentForm;
                IItemClassification UI = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)UI).LoadFromForm(form);
                // Takes U_GrpCode from the first selected row (index 0) only, then writes the
                // updated document back to the form.
                UI.U_GrpCode = (dynamic)_CFLE.SelectedObjects.GetValue("U_GrpCode", 0);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)UI).LoadToForm(form);
            }

        }

        private void SwitchPanel(ref PItemEvent itemEvent) {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Limits these item handlers to forms of type "DORBEFEN_ItemClass".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
    }
}
