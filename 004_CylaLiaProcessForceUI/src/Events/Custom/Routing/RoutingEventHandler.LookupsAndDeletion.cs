/*
 * Handles item events for the DORBEFEN_Routing form. It switches panes and points the form's
 * settings at the matching matrix or grid, and checks whether a code is already in a UI DataTable.
 * It also looks up the Code key in user tables and builds Choose From List conditions from the
 * routing's operation codes. When an operation or resource is removed, it deletes the dependent
 * child rows from an IRouting object. Several helpers call SetCurrentLine on the routing's line
 * collections, which moves a shared cursor, so callers must not rely on the previous current line
 * after calling them.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Controls.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Controls;
using Item = SAPbouiCOM.Item;
using Form = SAPbouiCOM.Form;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.Bridge;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Maps a Choose From List UID to a distribution-rule field name, for example "CFL_Dim3"
        /// gives "U_OcrCode3". The comparison is exact and case-sensitive, and any other UID,
        /// including null, gives an empty string.
        /// </summary>
        private string getOcrFieldName (string CFLUID)
        {
            if (CFLUID == "CFL_Dim1")
            {
                return "U_OcrCode";
            }
            else if (CFLUID == "CFL_Dim2")
            {
                return "U_OcrCode2";
            }
            else if (CFLUID == "CFL_Dim3")
            {
                return "U_OcrCode3";
            }
            else if (CFLUID == "CFL_Dim4")
            {
                return "U_OcrCode4";
            }
            else if (CFLUID == "CFL_Dim5")
            {
                return "U_OcrCode5";
            }

            return "";
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the DORBEFEN_Routing form type are handled; every other form is passed
            // over.
            return itemEvent.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Handles the three tab items by UID, and any other UID does nothing. Each branch freezes
        /// the form, sets Settings and PaneLevel (1 operations, 2 resources, 3 instructions), then
        /// unfreezes. Exceptions are shown on the status bar and are not passed to the caller.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form CurrentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "rtgOprTab")
                {
                    CurrentForm.Freeze(true);
                    CurrentForm.Settings.Enabled = true;
                    CurrentForm.Settings.MatrixUID = "rtgOprMtx";
                    CurrentForm.PaneLevel = 1;
                    CurrentForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "rtgRscTab")
                {
                    CurrentForm.Freeze(true);
                    CurrentForm.Settings.Enabled = true;
                    CurrentForm.Settings.MatrixUID = "rtgRscGrd";
                    CurrentForm.PaneLevel = 2;
                    // In archive or view mode, rtgOprCbx is enabled when the resources pane opens,
                    // so it stays usable even though the form is read-only.
                    if (CurrentForm.Mode == BoFormMode.fm_ARCHIVE_MODE || CurrentForm.Mode == BoFormMode.fm_VIEW_MODE)
                    {
                        SAPbouiCOM.Items items = CurrentForm.Items;
                        Item item = CurrentForm.Items.Item("rtgOprCbx");
                        try
                        {
                            item.Enabled = true;
                        }
                        finally
                        {
                            // Releases the COM wrappers in finally, so they are freed even if
                            // setting Enabled throws.
                            Memory.ReleaseComObject(new object[] { item, items });
                        }
                    }

                    CurrentForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tInstrTab")
                {
                    CurrentForm.Freeze(true);
                    // The instructions pane has no matrix, so form settings are switched off and
                    // MatrixUID is left unchanged.
                    CurrentForm.Settings.Enabled = false;
                    CurrentForm.PaneLevel = 3;
                    CurrentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Settings are enabled for every item, but MatrixUID is changed only for the four grid
        /// UIDs listed. For any other UID the previous MatrixUID stays in effect. The UIDs must
        /// match exactly, including the mixed case in "rtgOPrGrd".
        /// </summary>
        private void SetSettings(ref PItemEvent itemEvent)
        {
            try
            {
                Form CurrentForm = itemEvent.CurrentForm;
                CurrentForm.Settings.Enabled = true;
                switch (itemEvent.ItemUID)
                {
                    case "rtgOprMtx":
                        CurrentForm.Settings.MatrixUID = "rtgOprMtx";
                        break;
                    case "rtgOPrGrd":
                        CurrentForm.Settings.MatrixUID = "rtgOPrGrd";
                        break;
                    case "rtgRscGrd":
                        CurrentForm.Settings.MatrixUID = "rtgRscGrd";
                        break;
                    case "rtgRPrGrd":
                        CurrentForm.Settings.MatrixUID = "rtgRPrGrd";
                        break;
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Scans every row's U_PrpCode and returns true on the first exact match. A null or empty
        /// table gives false. Each call is a linear scan through COM, so cost grows with the row
        /// count.
        /// </summary>
        private bool OperationPropertyExists(SAPbouiCOM.DataTable oprPrpDataTable, string oprPrpCode)
        {
            if (oprPrpDataTable != null)
            {
                for (int i = 0; i < oprPrpDataTable.Rows.Count; i++)
                {
                    string dataTableOprPrpCode = oprPrpDataTable.GetValue("U_PrpCode", i);
                    if (oprPrpCode == dataTableOprPrpCode)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as the property check, but it compares the U_RscCode column.
        /// </summary>
        private bool OperationResourceExists(SAPbouiCOM.DataTable oprRscDataTable, string oprRscCode)
        {
            if (oprRscDataTable != null)
            {
                for (int i = 0; i < oprRscDataTable.Rows.Count; i++)
                {
                    string dataTableRscCode = oprRscDataTable.GetValue("U_RscCode", i);
                    if (oprRscCode == dataTableRscCode)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan over U_PrpCode, applied to the operation-resource property table.
        /// </summary>
        private bool OperationResourcePropertyExists(SAPbouiCOM.DataTable oprRscPrpDataTable, string oprRscPrpCode)
        {
            if (oprRscPrpDataTable != null)
            {
                for (int i = 0; i < oprRscPrpDataTable.Rows.Count; i++)
                {
                    string dataTableRscPrpCode = oprRscPrpDataTable.GetValue("U_PrpCode", i);
                    if (oprRscPrpCode == dataTableRscPrpCode)
                        return true;
                }
            }

            return false;
        }

        private string GetOperationCode(string oprCode)
        {
            if (!string.IsNullOrEmpty(oprCode))
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OOPR";
                queryManager.SetSimpleResultFields("Code");
                queryManager.SetSimpleWhereFields("U_OprCode");

                using (var recordSet = queryManager.ExecuteSimpleParameters("", oprCode))
                {
                    return recordSet.Fields.Item("Code").Value;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetOperationPropertyCode(string oprPrpCode)
        {
            if (!string.IsNullOrEmpty(oprPrpCode))
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OPRO";
                queryManager.SetSimpleResultFields("Code");
                queryManager.SetSimpleWhereFields("U_OprPrpCode");

                using (var recordSet = queryManager.ExecuteSimpleParameters("", oprPrpCode))
                {
                    return recordSet.Fields.Item("Code").Value;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetResourceCode(string rscCode)
        {
            if (!string.IsNullOrEmpty(rscCode))
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORSC";
                queryManager.SetSimpleResultFields("Code");
                queryManager.SetSimpleWhereFields("U_RscCode");

                using (var recordSet = queryManager.ExecuteSimpleParameters("", rscCode))
                {
                    return recordSet.Fields.Item("Code").Value;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetResourcePropertyCode(string rscPrpCode)
        {
            if (!string.IsNullOrEmpty(rscPrpCode))
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OPRR";
                queryManager.SetSimpleResultFields("Code");
                queryManager.SetSimpleWhereFields("U_RscPrpCode");

                using (var recordSet = queryManager.ExecuteSimpleParameters("", rscPrpCode))
                {
                    return recordSet.Fields.Item("Code").Value;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        private int GetRtgOprCode(IRouting rtgUdo, SAPbouiCOM.ItemEvent itemEvent)
        {
            if (rtgUdo == null)            
                throw new Exception("Invalid Routing UDO object.");            
            if (itemEvent == null)            
                throw new Exception("CylaLia.Core.UI.Events.PItemEvent object cannot be null.");
            
            // Any row at or past Count is treated as having no operation. A typical case is the
            // matrix row after the last data line.
            if (itemEvent.Row - 1 >= rtgUdo.Operations.Count)
                return -1;

            rtgUdo.Operations.SetCurrentLine(itemEvent.Row - 1);

            if (string.IsNullOrEmpty(rtgUdo.Operations.U_OprCode))
                return -1;

            return rtgUdo.Operations.U_RtgOprCode;
        }

        /// <summary>
        /// Removes every operation-resource property, operation-resource and operation-property row
        /// whose U_RtgOprCode equals rtgOprCode. Each collection also gets a second pass that drops
        /// rows with an empty key code. It returns true or throws. Guard failures are also caught
        /// and wrapped, so callers see the generic message with the real cause in InnerException.
        /// </summary>
        private bool DeleteOperationRelatedData(IRouting rtgUdo, int rtgOprCode)
        {
            try
            {
                if (rtgUdo == null)
                    throw new Exception("Invalid Routing UDO object.");
                if (rtgOprCode <= 0)
                    throw new Exception("Invalid U_RtgOprCode value.");

                //Operation Resource Property tab - delete rows by corresponding U_RtgOprCode
                for (int i = rtgUdo.OperationResourceProperties.Count -1; i >= 0; i--)
                {
                    rtgUdo.OperationResourceProperties.SetCurrentLine(i);
                    if (rtgUdo.OperationResourceProperties.U_RtgOprCode == rtgOprCode)
                        rtgUdo.OperationResourceProperties.DelRowAtPos(i);
                }
                // Second pass: removes rows whose U_PrpCode is empty. These include placeholder
                // lines that carry no property.
                for (int i = rtgUdo.OperationResourceProperties.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationResourceProperties.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(rtgUdo.OperationResourceProperties.U_PrpCode))
                        rtgUdo.OperationResourceProperties.DelRowAtPos(i);
                }

                //Operation Resource tab - delete rows by corresponding U_RtgOprCode
                for (int i = rtgUdo.OperationResources.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationResources.SetCurrentLine(i);
                    if (rtgUdo.OperationResources.U_RtgOprCode == rtgOprCode)
                        rtgUdo.OperationResources.DelRowAtPos(i);
                }
                // Clears operation-resource rows that have no U_RscCode, after the rows matching
                // the operation have been removed.
                for (int i = rtgUdo.OperationResources.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationResources.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(rtgUdo.OperationResources.U_RscCode))
                        rtgUdo.OperationResources.DelRowAtPos(i);
                }

                //Operation Property tab - delete rows by corresponding U_RtgOprCode
                for (int i = rtgUdo.OperationProperties.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationProperties.SetCurrentLine(i);
                    if (rtgUdo.OperationProperties.U_RtgOprCode == rtgOprCode)
                        rtgUdo.OperationProperties.DelRowAtPos(i);
                }
                // Clears operation-property rows that have no U_PrpCode, after the rows matching
                // the operation have been removed.
                for (int i = rtgUdo.OperationProperties.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationProperties.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(rtgUdo.OperationProperties.U_PrpCode))
                        rtgUdo.OperationProperties.DelRowAtPos(i);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the operation related data was deleting.", ex);
            }
        }

        /// <summary>
        /// Removes only the operation-resource property rows whose U_RtgOprCode and U_RtgOprRscCode
        /// both match, then drops rows with an empty U_PrpCode. The operation and resource rows
        /// themselves are left in place. Errors are wrapped the same way as in
        /// DeleteOperationRelatedData.
        /// </summary>
        private bool DeleteResourceRelatedData(IRouting rtgUdo, int rtgOprCode, int rtgOprRscCode)
        {
            try
            {
                if (rtgUdo == null)
                    throw new Exception("Invalid Routing UDO object.");
                if (rtgOprCode <= 0)
                    throw new Exception("Invalid U_RtgOprCode value.");
                if (rtgOprRscCode <= 0)
                    throw new Exception("Invalid U_RtgOprRscCode value.");

                //Resource Property tab - delete rows by corresponding U_RtgOprCode AND U_RtgOprRscCode
                for (int i = rtgUdo.OperationResourceProperties.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationResourceProperties.SetCurrentLine(i);
                    if (rtgUdo.OperationResourceProperties.U_RtgOprCode == rtgOprCode && rtgUdo.OperationResourceProperties.U_RtgOprRscCode == rtgOprRscCode)
                        rtgUdo.OperationResourceProperties.DelRowAtPos(i);
                }
                for (int i = rtgUdo.OperationResourceProperties.Count - 1; i >= 0; i--)
                {
                    rtgUdo.OperationResourceProperties.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(rtgUdo.OperationResourceProperties.U_PrpCode))
                        rtgUdo.OperationResourceProperties.DelRowAtPos(i);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the resource related data was deleting.", ex);
            }
        }

        private SAPbouiCOM.Conditions CreateConditionsForOperationOverlayCodeCfl(IRouting rtgUdo)
        {
            SAPbouiCOM.Conditions oCons = new SAPbouiCOM.Conditions();
            for (int i = 0; i < rtgUdo.Operations.Count - 1; i++)
            {
                SAPbouiCOM.Condition oCon = oCons.Add();
                // The first condition opens the outer bracket around the whole chain as well as
                // its own bracket.
                if (i == 0)
                    oCon.BracketOpenNum = 2;
                else
                    oCon.BracketOpenNum = 1;
                oCon.Alias = "U_OprCode";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                rtgUdo.Operations.SetCurrentLine(i);
                oCon.CondVal = rtgUdo.Operations.U_OprCode;
                // Only the last condition closes the outer bracket, and it sets no relationship
                // because nothing follows it.
                if (i == rtgUdo.Operations.Count - 2)
                    oCon.BracketCloseNum = 2;
                else
                {
                    oCon.BracketCloseNum = 1;
                    oCon.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return oCons;
        }
    }
}
