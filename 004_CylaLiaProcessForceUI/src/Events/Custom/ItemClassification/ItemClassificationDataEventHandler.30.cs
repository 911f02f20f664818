/*
 * Keeps the item classification form and its classification document in step during add, update,
 * delete and load. Each handler creates a fresh classification document from the factory, fills it
 * from the active form and lets it either check the data or write its values back. Add and update
 * are vetoed through SetBubbleEvent when the check fails or throws. After an update the form's
 * "Load" user data source is set to 4. The matrix-load handler of the item event handler for this
 * form type counts that value down, cancelling one matrix load per step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification {
    /// <summary>
    /// Registered for the classification form type, and HandleEvent narrows events to that same
    /// form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent {
        public ItemClassificationDataEventHandler() {

        }

        /// <summary>
        /// LoadFromForm copies the screen into the new document, then LoadToFormBeforeAdd decides
        /// the outcome: false cancels the add with the document's ErrorDescription, true lets it
        /// continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                // The form stays frozen while the document reads and writes it, and the finally
                // block unfreezes it even when a step throws.
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);
                if (!UDOBean.LoadToFormBeforeAdd(form)) {
                    this.SetBubbleEvent(false, UI.ErrorDescription);
                } else {
                    this.SetBubbleEvent(true);
                }
            } catch (Exception ex) {
                // Any exception also cancels the add and shows its message, so a half-checked
                // record is not saved.
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Once the add has gone through, the "GroupName" user data source is emptied.
            var dbds_HEaderCode = (SAPbouiCOM.UserDataSource)form.DataSources.UserDataSources.Item("GroupName");
            dbds_HEaderCode.Value = "";
        }

        /// <summary>
        /// Mirrors the add check, but LoadToFormBeforeUpdate decides whether the update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try {
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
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
            // Takes the form from businessObjectInfo.FormUID instead of from the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try {
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                // Writes the new document's values to the form without reading the form first.
                UDOBean.LoadToForm(form);
                try {
                    // Sets the countdown that OnMatrixLoadBefore reads, so the next four matrix
                    // loads are cancelled. For example, "4" becomes "3", "2", "1", "0", and loads
                    // run again.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                } catch (Exception ex) {
                    // Reaching the form's "Load" source throws when it does not exist yet, so it
                    // is created as a short number of size 5 and then set.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            } finally {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Cancels the delete only when CanDelete returns false, showing a status bar message and
        /// the document's ErrorDescription. When it returns true the bubble flag is left unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
            try {
                form.Freeze(true);
                var UDOBean = UI as CylaLia.ProcessForce.API.Core.UIUDOBean;
                UDOBean.LoadFromForm(form);
                if (!UI.CanDelete()) {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, UI.ErrorDescription);
                }
            } catch (Exception ex) {
                this.SetBubbleEvent(false, ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record into the document and writes it straight back, so the form shows
        /// the values the document produces.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                form.Freeze(true);
                var UI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Classification) as IItemClassification;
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
        /// Only events from forms of type "DORBEFEN_ItemClass" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
