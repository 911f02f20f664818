/*
 * Handles events for the "DORBEFEN_ManufacOrd" form, which the attribute binds to this handler.
 * The constructor registers validators: when certain header fields or matrix columns change, the
 * form is loaded into a manufacturing order object, its formulas are recalculated, and the results
 * are written back to the form. It also maps each matrix to a tab, loads resize information from
 * an XML layout, and creates a restore helper. OnItemPressedBefore routes button and link presses
 * to form openers or to the attachment helpers. In archive or view mode, some tabs re-enable their
 * combo boxes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.CachingService;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Events.Arguments;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Column positions of the "OprRscGrd" grid, computed on first access and then cached. Any
        /// exception is swallowed and the field stays null, so the getter returns null and retries
        /// on the next call.
        /// </summary>
        public static Dictionary<string, int> ResourceColumnsIndexes
        {
            get
            {
                if (_resourceColumnsIndexes == null)
                {
                    try
                    {
                        Form oForm = ConnectionHolder.Application.Forms.Item(formUid);
                        _resourceColumnsIndexes = GetGridColumnPositions(oForm.Items.Item("OprRscGrd").Specific);
                    }
                    catch { }
                }
                return _resourceColumnsIndexes;
            }
        }

        public ManufacturingOrderEventHandler()
        {
            // Validators are tied to the manufacturing order object type and this form type.
            FrmValidator = new FormValidator(string.Empty, API.Core.ObjectTypes.ManufacturingOrder, "DORBEFEN_ManufacOrd");
            
            // Changes to these header items run three steps in order. Loading the form first lets
            // RecalcFormulas see current values, and the reload writes the results back without UI
            // operations.
            FrmValidator.AddValidator(new[] { "Factor", "Quantity", "Y_P_E", "Q_P_E" }, new FormValidator.ItemValidator(string.Empty,
            new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
            new FormValidator.FormValidatorInvoker("RecalcFormulas", new object[0]),
            new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })
            ));
            // Same chain for the Items and Phantoms matrices, but only when one of the listed
            // columns changes.
            FrmValidator.AddValidator(new[] { "Items", "Phantoms" }, new FormValidator.ItemValidator(string.Empty,
            new[] { "col_0", "Fac", "Qty", "formula", "Scr" },
            new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
            new FormValidator.FormValidatorInvoker("RecalcFormulas", new object[0]),
            new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })
            ));
            // CoProducts and Scraps use their own column IDs, so they need a validator separate
            // from Items and Phantoms.
            FrmValidator.AddValidator(new[] { "CoProducts", "Scraps" }, new FormValidator.ItemValidator(string.Empty,
            new[] { "col_0", "col_4", "col_6", "formula" },
            new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
            new FormValidator.FormValidatorInvoker("RecalcFormulas", new object[0]),
            new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })
            ));

            // Links each matrix to the tab that hosts it, together with the numeric value given as
            // the third argument.
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_2", 3);
            MtxInfo.AddInformation("CoProducts", "tab_0", 1);
            MtxInfo.AddInformation("Scraps", "tab_3", 4);
            MtxInfo.AddInformation("Phantoms", "tab_1", 2);
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so loading depends on
                // the working directory at startup.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ManufacturingOrder\\DORBEFEN_ManufacturingOrderForm.xml");
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of each record from the routing query, or an empty list when it
        /// returns no rows. The recordset is disposed by the using block.
        /// </summary>
        private List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (CTRecordset rst = Query.TechnologyQueries.GetAvalibleRouting(string.Empty, itemcode, revision))
            {
                List<string> ret = new List<string>();
                for (int i = 0; i < rst.RecordCount; i++)
                {
                    ret.Add(rst.Fields.Item(0).Value);
                    // Without MoveNext, every iteration would read the same first row.
                    rst.MoveNext();
                }
                return ret;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                // Item "1" is the form's main action button. Freezing the form and capturing the
                // mode and status here records them as they were before the press is processed.
                if (itemEvent.ItemUID.Equals("1"))
                {
                    oForm.Freeze(true);
                    previousFormMode = oForm.Mode;
                    prevoiusMorStatus = GetMORStatus(oForm);
                }

                if (itemEvent.ItemUID == "rtgCodLnk")
                {
                    // A new order object is filled from the form only to read its item code and
                    // revision for the technology form.
                    var objMor = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder);
                    (objMor as UIUDOBean).LoadFromForm(oForm);
                    FormOpener.OpenBillOfMaterialsTechnology(objMor.U_ItemCode, objMor.U_Revision);
                }
                else if (itemEvent.ItemUID == "parMorLnk")
                {
                    // Reads the parent order's document entry from row 0 of the header data
                    // source, trimmed of padding.
                    string docNum = oForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ParentMorDocEntry", 0).Trim();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docNum, API.Core.ObjectTypes.ManufacturingOrder);
                    // Cancelling the bubble stops the default handling after the parent order form
                    // is opened.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "PDclnkButt")
                {
                    Form form = application.Forms.Item(itemEvent.FormUID);
                    // Passes the row, both forms and the object type to the distribution rule
                    // handler, then cancels default handling.
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(API.Core.ObjectTypes.ManufacturingOrder, itemEvent.Row, form, oForm.UniqueID, Objects.ManufacturingOrder.ToString());
                    SetBubbleEvent(false, "");
                }
                // This is a second chain, separate from the link chain above. The mode check at
                // its end is reached only when the press is not on an attachment control.
                if (itemEvent.ItemUID == "Attchmts")
                {
                    // The event is cancelled only when the helper reports that a path column was
                    // clicked.
                    if (Attachments.AttachmentsMatrixPathColumnsClicked("Attchmts", new List<string> { "pathCol", "fpathCol" }, itemEvent))
                        SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "AttBrwBtn")
                {
                    Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "Attchmts", "fpathCol", API.Core.ObjectTypes.ManufacturingOrder);
                }
                else if (itemEvent.ItemUID == "AttDspBtn")
                {
                    Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "Attchmts", "fpathCol", API.Core.ObjectTypes.ManufacturingOrder);
                }
                else if (itemEvent.ItemUID == "AttDelBtn")
                {
                    Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "Attchmts", API.Core.ObjectTypes.ManufacturingOrder);
                }
                else if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    // In archive or view mode, pressing RtTab2 re-enables the "operOPCbx" combo
                    // box.
                    if (itemEvent.ItemUID == "RtTab2")
                    {
                        oForm.Freeze(true);
                        Items oItems = oForm.Items;
                        Item opCbx = oForm.Items.Item("operOPCbx");

                        try
                        {
                            opCbx.Enabled = true;
                        }
                        finally
                        {
                            // The finally block releases the COM references and unfreezes the form
                            // even if enabling the item throws.
                            Memory.ReleaseComObject(opCbx, oItems);
                            oForm.Freeze(false);
                        }
                    }
                }
                // Checked independently of the chain above, so RtTab3 is handled whatever
                // item-specific branch ran.
                if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab3")
                    {
                        oForm.Freeze(true);
                        Items oItems = oForm.Items;
                        Item rpCbx = oForm.Items.Item("operRPCbx");
                        // Both the operation and the resource combo boxes on RtTab3 are enabled
                        // together.
                        Item rscC = oForm.Items.Item("rscRPCbx");

                        try
                        {
                            rpCbx.Enabled = true;
                            rscC.Enabled = true;
                        }
                        finally
                        {
                            // Released in reverse order of acquisition. The form is unfrozen
                            // whether or not enabling succeeds.
                            Memory.ReleaseComObject(rscC, rpCbx, oItems);
                            oForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so callers see the original exception.
                throw;
            }
        }
    }
}
