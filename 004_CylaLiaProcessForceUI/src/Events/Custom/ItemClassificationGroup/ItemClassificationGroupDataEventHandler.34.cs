/*
 * Keeps the classification group form and its group document in step during add, update, delete
 * and load. Each handler fills a fresh group document from the active form and, for add, update
 * and delete, lets its check veto the action through SetBubbleEvent. The form is frozen while this
 * runs and unfrozen in finally blocks. After add and after update nothing is done.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup {
    /// <summary>
    /// Registered for the classification group form type, matching the string checked in
    /// HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent {
        public ItemClassificationGroupDataEventHandler() {

        }

        /// <summary>
        /// LoadToFormBeforeAdd returning false cancels the add with the group's ErrorDescription.
        /// An exception cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                // Freezing while the document reads and writes the form is undone in finally, even
                // on failure.
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ClassificationGroup) as IItemClassificationGroup;
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);
                if (!UDOBean.LoadToFormBeforeAdd(form)) {
                    this.SetBubbleEvent(false, UI.ErrorDescription);
                } else {
                    this.SetBubbleEvent(true);
                }
            } catch (Exception ex) {
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            
        }

        /// <summary>
        /// Same pattern as the add check, with LoadToFormBeforeUpdate deciding whether the update
        /// may go ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                form.Freeze(true);

                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ClassificationGroup) as IItemClassificationGroup;
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);
                if (!UDOBean.LoadToFormBeforeUpdate(form)) {
                    this.SetBubbleEvent(false, UI.ErrorDescription);
                } else {
                    this.SetBubbleEvent(true);
                }
            } catch (Exception ex) {
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            
        }

        /// <summary>
        /// The group document is created before the try, and only a false CanDelete or an exception
        /// inside the try cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ClassificationGroup) as IItemClassificationGroup;
            try {
                form.Freeze(true);
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);

                // Unlike the classification delete check, no status bar message is shown here; the
                // reason travels only through SetBubbleEvent.
                if (!UI.CanDelete()) {
                    this.SetBubbleEvent(false, UI.ErrorDescription);
                }
            } catch (Exception ex) {
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
            
        }

        /// <summary>
        /// Round-trips the loaded record through the group document so the form shows the
        /// document's values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ClassificationGroup) as IItemClassificationGroup;
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);
                UDOBean.LoadToForm(form);

            } catch (Exception ex) {
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_ItemClasGrp" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
