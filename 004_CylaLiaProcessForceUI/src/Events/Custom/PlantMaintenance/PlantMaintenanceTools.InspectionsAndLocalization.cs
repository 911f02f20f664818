/*
 * Holds plant maintenance helpers for inspection readings, the reading history picker, a company
 * setting lookup and item repositioning. CreateInspectionReading loads an empty inspection reading
 * form. It fills a document object from the form, overwrites its fields with the checklist data of
 * a maintenance order, and writes it back. OpenReadingHistory finds the clicked row by a key built
 * from the form and menu UIDs, then clicks a hidden picker item. ControlsLocalization collects
 * Control entries, and Localize applies each entry's computed position and size to the matching
 * form item.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        #region Inspections

        internal static void CreateInspectionReading(MaintenanceOrder.InspectionReadingData inspectionReadingData)
        {
            // The form is loaded outside the try, so if LoadForm throws, no Freeze(false) is
            // attempted on a form that was never frozen.
            Form form = FormDispatcher.Dispatch("DORBEFEN_InspectionRead").LoadForm(null);
            try
            {
                // Freezing stops redraws while the many fields below are written and the controls
                // are adjusted; the finally block always unfreezes it.
                form.Freeze(true);

                IInspectionReading inspectionReading = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InspectionRead);

                // The document is first filled from the freshly loaded form, so the assignments
                // that follow take precedence over whatever the form held.
                inspectionReading.LoadFromForm(form);
                // The maintenance order reference is stored as text, so the numeric DocEntry is
                // converted.
                inspectionReading.U_MaintenanceOrder = inspectionReadingData.DocEntry.ToString();
                inspectionReading.U_MaintenanceOrderCheckpointLineNum = inspectionReadingData.ChecklistLineNum;
                inspectionReading.U_MICode = inspectionReadingData.MiCode;
                inspectionReading.U_AspectPointId = inspectionReadingData.AspectPointId;
                inspectionReading.U_UoM = inspectionReadingData.UnitOfMesure;
                inspectionReading.U_CheckCode = inspectionReadingData.CheckCode;
                inspectionReading.U_CheckScope = inspectionReadingData.CheckScope;
                inspectionReading.U_CheckpointType = inspectionReadingData.CheckpointType;
                inspectionReading.U_RequiredEntry = inspectionReadingData.RequiredEntry;
                inspectionReading.U_FollowUp = inspectionReadingData.FollowUp;
                inspectionReading.U_SourceFollowUp = inspectionReadingData.SourceFollowUp;

                bool isFollowUpYes = inspectionReading.U_FollowUp == YesNoType.Yes;

                // Both flags depend on FollowUp being Yes, which is checked first.
                // isMtoNoneOrGeneral is true when the follow-up source is None or General.
                // isMemoAllowed is true when there is no follow-up, or when the source is
                // None or General.
                bool isMtoNoneOrGeneral = isFollowUpYes && (inspectionReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.None || inspectionReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.General);
                bool isMemoAllowed = !isFollowUpYes || inspectionReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.None || inspectionReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.General;

                // Worked cases: FollowUp No copies the memo but blanks the template, sets status
                // Open and blanks the priority. FollowUp Yes with source General copies memo,
                // template, status and priority. FollowUp Yes with any other source blanks memo,
                // template and priority, and sets status Open.
                inspectionReading.U_Memo = isMemoAllowed ? inspectionReadingData.MemoFollowUp : "";
                inspectionReading.U_Remarks = inspectionReadingData.Remarks;
                inspectionReading.U_TemplateMainOrder = isMtoNoneOrGeneral ? inspectionReadingData.TemplateMainOrder : "";
                inspectionReading.U_MainOrderStatus = isMtoNoneOrGeneral ? inspectionReadingData.MainOrderStatus : API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Open;
                inspectionReading.U_MainOrderPriority = isMtoNoneOrGeneral ? inspectionReadingData.MainOrderPriority : "";
                // A new reading always starts not done and without zero confirmation, whatever the
                // input data holds.
                inspectionReading.U_Done = YesNoType.No;
                inspectionReading.U_ConfirmZero = YesNoType.No;

                inspectionReading.LoadToForm(form);
                // Runs after LoadToForm so the control states are set against values already on
                // the form.
                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, inspectionReading);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        internal static void OpenInspectionReading(string inspectionDocumentNumber)
        {
            // Opens the existing inspection reading with the given document number in the
            // inspection reading form type.
            FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", inspectionDocumentNumber, ObjectTypes.DORBEFEN_InspectionRead);
        }

        #endregion Inspections

        /// <summary>
        /// Returns false only when the row is found but menu "15883" is unchecked. It returns true
        /// when the dictionary is null, the key is missing, or the picker was clicked.
        /// </summary>
        internal static bool OpenReadingHistory(Form form, string menuUID, Dictionary<string, MaintenanceOrder.InspectionReadingData> inspectionReadingsData)
        {
            bool retval;

            // Rows are keyed by form and menu UID; form "F_3" with menu "12" gives key "F_3_12".
            string rowUID = $"{form.UniqueID}_{menuUID}";

            if (inspectionReadingsData != null && inspectionReadingsData.ContainsKey(rowUID))
            {
                // Measurement checkpoints use the measurement history picker item, and every other
                // checkpoint type uses the inspection history one.
                var type = inspectionReadingsData[rowUID].CheckpointType == API.Documents.PlantMaintenance.Common.CheckpointType.Measurement ? "HidMHisTbx" : "HidIHisTbx";

                // Captured before the click, because the picker can move focus away from the
                // current item.
                var currentActiveItem = form.ActiveItem;

                form.Freeze(true);

                try
                {
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                    {
                        CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, type);
                    }
                    else
                    {
                        // Without the pickers display enabled the history cannot be shown, so the
                        // user gets a short warning instead.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "PleaseActivateCFLPickersDisplay"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Warning);

                        retval = false;

                        // Returning from inside the try still runs the finally block, so the form
                        // is unfrozen on this path too.
                        return retval;
                    }

                    // Focus is restored only when the active form afterwards is of type
                    // DORBEFEN_MainOrd. If restoring the old item throws, focus falls back to item
                    // "1".
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_MainOrd")
                    {
                        try
                        {
                            form.ActiveItem = currentActiveItem;
                        }
                        catch
                        {
                            form.ActiveItem = "1";
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            retval = true;

            return retval;
        }

        /// <summary>
        /// Returns true only when the OADM row's InstFixAst field equals "Y". It returns false when
        /// the query yields no rows.
        /// </summary>
        private static bool IsFixedAssetEnabled()
        {
            QueryManager qmOADM = new CylaLia.Core.DI.Database.QueryManager();
            qmOADM.SimpleTableName = "OADM";
            qmOADM.SetSimpleResultFields(new string[] { "InstFixAst" });

            // The record set is disposed by the using block even on the early return.
            using (var recOADM = qmOADM.ExecuteSimpleParameters(""))
            {
                if (recOADM.RecordCount == 0) { return false; }
                return (recOADM.Fields.Item("InstFixAst").Value.Equals("Y"));
            }
        }
        public partial class ControlsLocalization
        {
            public partial class Control
            {
                /// <summary>
                /// Passed in and kept as given; the position getters receive the whole
                /// ControlsLocalization, so they can combine this list with the stored form sizes.
                /// </summary>
                public List<PinOn> PinOnList { get; set; }
                public string Uid { get; set; }
                public int Top { get; set; }
                public int Left { get; set; }
                public int Width { get; set; }
                public int Height { get; set; }

                /// <summary>
                /// Arguments come in the order left, top, height, width, which differs from the
                /// property order; callers must not swap height and width.
                /// </summary>
                public Control(string uid, int left, int top, int height, int width, List<PinOn> pinOnList)
                {
                    this.PinOnList = pinOnList;
                    this.Uid = uid;
                    this.Top = top;
                    this.Left = left;
                    this.Width = width;
                    this.Height = height;
                }
            }

            public List<Control> Controls { get; set; }
            private Form Form { get; set; }
            private int XmlFormWidth { get; set; }
            private int XmlFormHeight { get; set; }
            private int CurrentFormWidth { get; set; }
            private int CurrentFormHeight { get; set; }

            /// <summary>
            /// The current form size is a snapshot taken here; later resizes are not reflected
            /// unless a new instance is created.
            /// </summary>
            public ControlsLocalization(Form form, int xmlFormWidth, int xmlFormHeight)
            {
                Controls = new List<Control>();
                this.Form = form;
                this.XmlFormWidth = xmlFormWidth;
                this.XmlFormHeight = xmlFormHeight;
                this.CurrentFormWidth = form.Width;
                this.CurrentFormHeight = form.Height;
            }

            public void Localize()
            {
                SAPbouiCOM.Items items = Form.Items;

                try
                {
                    Form.Freeze(true);

                    foreach (Control control in Controls)
                    {
                        // Any failure for one control, such as a UID not on the form, is
                        // swallowed, so the remaining controls are still placed.
                        try
                        {
                            SAPbouiCOM.Item item = items.Item(control.Uid);

                            try
                            {
                                item.Left = control.GetLeft(this);
                                item.Top = control.GetTop(this);
                                item.Width = control.GetWidth(this);
                                item.Height = control.GetHeight(this);
                            }
                            finally
                            {
                                // Each item COM object is released right after use, even when
                                // setting a coordinate throws.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                finally
                {
                    // The form is unfrozen before the shared Items collection is released, and
                    // both happen even if the loop itself fails.
                    Form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }

        }
    }
}
