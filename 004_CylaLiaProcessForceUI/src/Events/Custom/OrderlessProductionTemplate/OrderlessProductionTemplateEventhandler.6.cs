/*
 * Handles SAP Business One item events for the orderless production template form. A positive
 * "Load" counter cancels matrix loads. Matrix link columns open related master data. The routing
 * and bill-of-materials choose-from-lists are filtered by the current line, and a chosen code is
 * written back onto that line. Every handler except the load one builds a new template document
 * from the factory, fills it from the form with LoadFromForm and selects the event's row. Where a
 * value changes, the handler pushes the document back with LoadToForm. HandleEvent limits all of
 * this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The resizer reads the form's XML layout from a path built on the process's current
            // working directory, so starting the program from another directory changes which file
            // is read.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml");
        }
        
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                int intValue = 0;
                // "Load" works as a counter of loads to skip. For example, "2" cancels this load
                // and the next one, leaving "0". Any exception, such as a missing data source, is
                // swallowed and the load goes ahead.
                if (int.TryParse(currentForm.DataSources.UserDataSources.Item("Load").Value, out intValue) && intValue > 0)
                {
                    SetBubbleEvent(false);
                    --intValue;
                    currentForm.DataSources.UserDataSources.Item("Load").Value = intValue.ToString();
                }
            }
            catch {}
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
            {
                // Reading the form into a new document and writing it straight back lets the
                // document's own form mapping refresh the fields after the code is edited.
                IOrderlessProductionTemplate Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (Document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (Document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Links are handled only for rows above zero, because event rows are 1-based.
            if (itemEvent.Row > 0)
            {
                IOrderlessProductionTemplate Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (Document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                Document.Lines.SetCurrentLine(itemEvent.Row - 1);

                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Lines of type "H" open the bill of materials for the line's item and
                        // revision. Any other type opens the standard item master form.
                        if (Document.Lines.U_ItemType == "H")
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(Document.Lines.U_ItemCode, Document.Lines.U_RevCode);
                        else
                            Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", Document.Lines.U_ItemCode);
                        // Cancelling the event stops the default link action, so only the form
                        // opened above appears.
                        SetBubbleEvent(false);
                        break;

                    case "pcode":
                        // Opens the bill-of-materials master data form by the line's BOM code
                        // rather than by its item code.
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", Document.Lines.U_BomCode, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, false);
                        SetBubbleEvent(false);
                        break;
                    case "rcode":
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenItemDetails(Document.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        // Opens the bill-of-materials technology view for the line's item and
                        // revision.
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterialsTechnology(Document.Lines.U_ItemCode, Document.Lines.U_RevCode); 
                        SetBubbleEvent(false);
                        break;
                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvent2 = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            if (oCFLEvent2.ChooseFromListUID == "DORBEFEN_ORTG")
            {
                IOrderlessProductionTemplate Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (Document as UIUDOBean).LoadFromForm(currentForm);

                Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                // Routing choices are offered only for lines of type "HR". For any other type the
                // list is cancelled in the else branch.
                if (Document.Lines.U_ItemType == "HR")
                {
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_BOM11";
                    qm.SetSimpleWhereFields("Code");
                    qm.SetSimpleResultFields("U_RtgCode");

                    List<string> ConditionValues = new List<string>();
                    // Routings are limited to those stored against the line's bill of materials in
                    // @DORBEFEN_BOM11, matched on its Code.
                    using (var rs_ = qm.ExecuteSimpleParameters("", new object[] { Document.Lines.U_BomCode }))
                    {
                        // Walks all RecordCount rows and keeps the first result field, U_RtgCode,
                        // from each.
                        for (int i = 0; i < rs_.RecordCount; ++i)
                        {
                            ConditionValues.Add(rs_.Fields.Item(0).Value);
                            rs_.MoveNext();
                        }
                        // With no routings stored for the line's bill of materials, the list is
                        // not opened at all. This avoids showing an unfiltered list.
                        if (ConditionValues.Count == 0)
                        {
                            SetBubbleEvent(false);
                            return;
                        }

                        // The routing codes become OR conditions on U_RtgCode. For example, codes
                        // R1 and R2 restrict the list to U_RtgCode equal to R1 or R2.
                        SAPbouiCOM.Conditions ChooseFromListCondition = ChooseFromListConditionTools.AddOrConditions(ConditionValues.ToArray(), "U_RtgCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(oCFLEvent2.ChooseFromListUID).SetConditions(ChooseFromListCondition);
                    }
                }
                else
                {
                    SetBubbleEvent(false);
                }

            }
            else if (oCFLEvent2.ChooseFromListUID == "DORBEFEN_OBOM.1")
            {
                IOrderlessProductionTemplate Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (Document as UIUDOBean).LoadFromForm(currentForm);

                
                Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                if (Document.Lines.U_ItemType == "HR")
                {

                    // This bill-of-materials list is narrowed to records whose U_ItemCode equals
                    // the current line's item code, but only for "HR" lines.
                    SAPbouiCOM.Conditions ChooseFromListCondition = ChooseFromListConditionTools.AddOrConditions(new string[] { Document.Lines.U_ItemCode }, "U_ItemCode");

                    itemEvent.CurrentForm.ChooseFromLists.Item(oCFLEvent2.ChooseFromListUID).SetConditions(ChooseFromListCondition);

                }
                else
                {
                    SetBubbleEvent(false);
                }
            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvent2 = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            // Nothing is written back unless the list returned a selection.
            if (oCFLEvent2.SelectedObjects != null)
            {
                // In find mode, selections are left to the form's default handling and no line is
                // updated.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // Freezing suppresses redraws while the document is rewritten to the form.
                        // The finally block unfreezes the form even if loading fails.
                        currentForm.Freeze(true);
                        IOrderlessProductionTemplate Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);

                        if (oCFLEvent2.ChooseFromListUID == "DORBEFEN_OBOM" || oCFLEvent2.ChooseFromListUID == "DORBEFEN_OBOM.1")
                        {
                            (Document as UIUDOBean).LoadFromForm(currentForm);
                            Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // Both bill-of-materials lists write the first selected record's Code
                            // to the line. Any further selections are ignored.
                            Document.Lines.U_BomCode = oCFLEvent2.SelectedObjects.GetValue("Code", 0);
                            (Document as UIUDOBean).LoadToForm(currentForm);

                        }
                        else if (oCFLEvent2.ChooseFromListUID == "DORBEFEN_ORTG")
                        {
                            (Document as UIUDOBean).LoadFromForm(currentForm);
                            Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // The routing list's records carry the code in U_RtgCode, so that
                            // column is read instead of Code.
                            Document.Lines.U_RtgCode = oCFLEvent2.SelectedObjects.GetValue("U_RtgCode", 0);
                            (Document as UIUDOBean).LoadToForm(currentForm);
                        }
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }

        }

        /// <summary>
        /// Only forms of type "DORBEFEN_OlProdTepl" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The comparison is ordinal and case-sensitive on FormTypeEx.
            return "DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx);
        }
    }
}
