/*
 * Handles events for forms of type "DORBEFEN_AdtBtch". HandleEvent accepts only that form type.
 * SwitchPanel turns a click on a tab item into a pane change and sets which matrix the form
 * settings point at. OnDataSelectionAfter acts on values picked in a data selector: it copies a
 * chosen revision into the form's document, or hands quality control test creation or opening to
 * QualityControlTestTools. Every form change runs between Freeze(true) and Freeze(false), and the
 * unfreeze sits in a finally block.
 */
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails {
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// The clicked item's UID picks the pane, and an unknown UID changes nothing. Pane numbers
        /// don't follow case order: idtATTab gets 4 and idtCMPTab gets 5.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent) {
            var form = itemEvent.CurrentForm;
            try {
                switch (itemEvent.ItemUID) {
                    case "idtBatTab":
                        // Each case unfreezes in finally, so a throw while switching panes still
                        // leaves the form unfrozen before the outer catch reports it.
                        form.Freeze(true);
                        try {
                            form.PaneLevel = 1;
                        } finally {
                            form.Freeze(false);
                        }

                        break;

                    case "idtGrpTab":
                        form.Freeze(true);
                        try {
                            // Each tab except idtBatTab sets Settings.MatrixUID to its pane's
                            // matrix, so idtBatTab leaves whatever matrix the previous tab set.
                            form.Settings.MatrixUID = "idtPrpMtx";
                            form.PaneLevel = 2;
                        } finally {
                            form.Freeze(false);
                        }

                        break;

                    case "idtQCTab":
                        form.Freeze(true);
                        try {
                            form.Settings.MatrixUID = "morOrdrs";
                            form.PaneLevel = 3;
                        } finally {
                            form.Freeze(false);
                        }
                        break;

                    case "idtCMPTab":
                        form.Freeze(true);
                        try {
                            form.Settings.MatrixUID = "CmplsMtx";
                            form.PaneLevel = 5;
                        } finally {
                            form.Freeze(false);
                        }

                        break;

                    case "idtATTab":
                        form.Freeze(true);
                        try {
                            form.Settings.MatrixUID = "attMtx";
                            form.PaneLevel = 4;
                        } finally {
                            form.Freeze(false);
                        }
                        break;

                    case "idtRetTab":
                        form.Freeze(true);
                        IAdditionalBatchDetails details = null;
                        IAdditionalBatchDetails uiDetails = null;
                        try {
                            form.Settings.MatrixUID = "idtRetMtx";
                            form.PaneLevel = 6;
                        } finally {
                            Memory.ReleaseComObject(uiDetails);
                            Memory.ReleaseComObject(details);
                            form.Freeze(false);
                        }

                        break;

                    case "idtInvTab":
                        form.Freeze(true);
                        try {
                            form.Settings.MatrixUID = "idtInvMtx";
                            form.PaneLevel = 7;
                        } finally {
                            form.Freeze(false);
                        }
                        break;
                }
            } catch (System.Exception ex) {
                // Errors are shown as a long-lived error message on the status bar and are not
                // rethrown to the caller.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs) {
            // A null Values list skips everything, as do an empty list, an empty selector FormUid
            // or a form of another type.
            if (evargs.Values != null) {
                if (evargs.Values.Count == 0 || string.IsNullOrEmpty(Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) || Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx != "DORBEFEN_AdtBtch")
                    return;
                SAPbouiCOM.Form form = null;
                try {
                    // If the form can't be fetched, the method returns without touching anything.
                    form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                } catch {
                    return;
                }

                form.Freeze(true);
                try {
                    switch (evargs.Type) {
                        case "CFL_RevCode":
                            // The document is created with an empty key and filled from the form's
                            // current values. Only the first selected row supplies U_Code and
                            // U_Description, and the bean is then written back to the form. If two
                            // rows are picked, the second is ignored.
                            IAdditionalBatchDetails details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                            (details as UIUDOBean).LoadFromForm(form);
                            details.U_Revision = evargs.Values.First().Value["U_Code"].ToString();
                            details.U_RevisionDesc = evargs.Values.First().Value["U_Description"].ToString();
                            (details as UIUDOBean).LoadToForm(form);
                            // Moving from OK mode to update mode marks the form as changed. Forms
                            // already in add or update mode keep their mode.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;

                        case "DORBEFEN_CreateQCT":
                            // The form class's shared QualityControlData goes along with the
                            // selected values and form UID.
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, AddtitionalBatchDetailsForm.QualityControlData);
                            break;

                        case "DORBEFEN_OpenQCT":
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                            break;

                    }
                } finally {
                    // Unfreezing in finally keeps the form usable even when a branch above throws.
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Returns true only for the exact form type string, so the same case-sensitive
            // comparison governs every event this handler takes.
            return itemEvent.FormTypeEx == "DORBEFEN_AdtBtch";
        }
    }
}
