/*
 * Handles screen events on the classification group form. A "Load" countdown in the form's user
 * data sources cancels matrix loads while it is above zero. Validated fields are pushed through a
 * group document and back. The rectangle resizer comes from the form's XML definition. The first
 * resize after a load is skipped through isFormResizedForInitialization.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup {
    
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent {
        public ItemClassificationGroupEventHandler() {
            // True at the start, so a resize that comes before OnFormLoadAfter is also skipped.
            this.isFormResizedForInitialization = true;
            // Empty at the start, so OnValidateAfter does nothing until item IDs are added.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = (itemEvent.CurrentForm);
            try
            {
                // A missing source or a non-numeric value throws and is swallowed, so the load
                // then goes ahead.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0) {
                    // Each cancelled load lowers the counter by one. For example, "1" cancels this
                    // load and stores "0", and later loads are not touched.
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception ex)
            { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID)) {
                var form = ((SAPbouiCOM.Form)itemEvent.CurrentForm);
                try {
                    form.Freeze(true);

                    var group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ClassificationGroup) as IItemClassificationGroup;
                    var ClasificationUDOBean = group as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    ClasificationUDOBean.LoadFromForm(form);
                    // Reading the form into the group document and writing it back applies the
                    // document's values after a changed field.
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
                // The default size comes from the group form's XML definition, read with the
                // "DORBEFEN_ItemClasGrp_" prefix.
                var height_groupForm = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                var width_groupForm = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                // A zero dimension or an exception falls back to a fixed 330 by 520 resizer.
                if (height_groupForm == 0 || width_groupForm == 0) {
                    rectangleResizer = new RectangleResizer(330, 520);
                } else {
                    rectangleResizer = new RectangleResizer(height_groupForm, width_groupForm);
                }
            } catch (Exception ex) {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Marks the next resize as part of initialization so OnFormResizeAfter skips it.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent) {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
                var groupForm = itemEvent.CurrentForm;
                // No item IDs are passed, so the resizer gets an empty list for this form.
                this.rectangleResizer.Resize(groupForm, new string[] {});
            }
            // Cleared after every resize event, so only the first one after a load is skipped.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent) {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Limits these item handlers to forms of type "DORBEFEN_ItemClasGrp".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
    }
}
