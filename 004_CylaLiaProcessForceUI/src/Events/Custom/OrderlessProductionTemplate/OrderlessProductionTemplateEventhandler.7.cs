/*
 * Handles item events on the orderless production template form: matrix loads, validation of the
 * code field, link arrows in the lines matrix, and the choose-from-lists for bill of materials and
 * routing. Most handlers build a fresh template object, fill it from the form, and either read the
 * clicked line or change it and write the whole object back. Before a choose-from-list opens, its
 * choices are narrowed to values tied to the current line, or it is blocked. After a choice, the
 * chosen code goes into that line. A "Load" user data source works as a counter that cancels a set
 * number of matrix loads.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;

using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using CylaLia.Core.UI.Events.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler()
        {
            // The resize layout is read from the form's XML file under the working directory when
            // the handler is built, so that file must be there at that point.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OrderlessProductionTemplate\\OrderlessProductionTemplateForm.xml");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int SkipCall = 0;
                // A positive counter cancels this load and counts down by one. For example, "2"
                // cancels and stores "1", the next load cancels and stores "0", and the load after
                // that runs. A value that is not a number, or any exception, lets the load run.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out SkipCall) && SkipCall > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (SkipCall - 1).ToString();
                }
            }
            catch
            {
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the code field's value really changed. The template is reloaded from
            // the form and written back so that the values that depend on the code get refreshed.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
            {
                IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdTepl);
                (udo as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (udo as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Matrix rows are 1-based while template lines are 0-based, so row 3 becomes line
            // index 2. Row 0 and below are ignored.
            if (itemEvent.Row > 0)
            {
                IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdTepl);
                (udo as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                udo.Lines.SetCurrentLine(itemEvent.Row - 1);

                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // The item type decides the target: "H" opens the bill of materials for
                        // the item and revision, and any other type opens the standard item master
                        // data.
                        if (udo.Lines.U_ItemType == "H")
                            FormOpener.OpenBillOfMaterials(udo.Lines.U_ItemCode, udo.Lines.U_RevCode);
                        else
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", udo.Lines.U_ItemCode);
                        // The built-in link handling is cancelled after each custom form is
                        // opened, so it is not opened twice; columns not listed here keep their
                        // default behaviour.
                        SetBubbleEvent(false);
                        break;
                    case "pcode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", udo.Lines.U_BomCode, API.Core.ObjectTypes.BillOfMaterial, false);
                        SetBubbleEvent(false);
                        break;
                    case "rcode":
                        FormOpener.OpenItemDetails(udo.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        FormOpener.OpenBillOfMaterialsTechnology(udo.Lines.U_ItemCode, udo.Lines.U_RevCode);
                        SetBubbleEvent(false);
                        break;
                    default:
                        break;
                }
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;

            // Routing list: it opens only for lines of type "HR", and then only shows the routings
            // that the line's bill of materials has.
            if (cfl_Event.ChooseFromListUID == "DORBEFEN_ORTG")
            {
                IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdTepl);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // No check on the row here, unlike the link handler, so this relies on the event
                // giving a row of 1 or more.
                udo.Lines.SetCurrentLine(itemEvent.Row - 1);

                if (udo.Lines.U_ItemType == "HR")
                {
                    var queryManager = new QueryManager();
                    queryManager.SimpleTableName = "@DORBEFEN_BOM11";
                    queryManager.SetSimpleWhereFields("Code");
                    queryManager.SetSimpleResultFields("U_RtgCode");

                    List<string> ConditionList = new List<string>();

                    // Reads U_RtgCode from @DORBEFEN_BOM11 for each record whose Code equals the
                    // line's BOM code, walking the recordset with MoveNext.
                    using (var records = queryManager.ExecuteSimpleParameters("", udo.Lines.U_BomCode))
                        for (int i = 0; i < records.RecordCount; i++)
                        {
                            ConditionList.Add(records.Fields.Item(0).Value);
                            records.MoveNext();
                        }
                    // With no routings found the list is not opened at all, since there would be
                    // nothing to filter it down to.
                    if (ConditionList.Count == 0)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    // Builds OR conditions on U_RtgCode, so the list shows any of the collected
                    // routings.
                    var con = ChooseFromListConditionTools.AddOrConditions(ConditionList.ToArray(), "U_RtgCode");
                    itemEvent.CurrentForm.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(con);
                    return;
                }
                else
                {
                    SetBubbleEvent(false);
                    return;
                }
            }

            // The bill of materials list opens only for "HR" lines, filtered to the line's own
            // item code; for other types it is blocked.
            if (cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM.1")
            {
                IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdTepl);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                udo.Lines.SetCurrentLine(itemEvent.Row - 1);



                if (udo.Lines.U_ItemType == "HR")
                {
                    var con = ChooseFromListConditionTools.AddOrConditions(new string[] { udo.Lines.U_ItemCode }, "U_ItemCode");
                    itemEvent.CurrentForm.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(con);
                    return;
                }
                else
                {
                    SetBubbleEvent(false);
                    return;
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            // Nothing to apply when the user closed the list without choosing.
            if (cfl_Event.SelectedObjects == null) return;
            // In find mode the chosen value is left to the standard handling and not written into
            // a line.
            if (form.Mode == BoFormMode.fm_FIND_MODE) return;


            try
            {
                form.Freeze(true);
                IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdTepl);
                // Both bill of materials lists put their choice into U_BomCode. The first selected
                // row's "Code" is used, and the object is written back to the form.
                if (cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM" || cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM.1")
                {
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    udo.Lines.SetCurrentLine(itemEvent.Row - 1);
                    udo.Lines.U_BomCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    return;
                }

                if (cfl_Event.ChooseFromListUID == "DORBEFEN_ORTG")
                {
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    udo.Lines.SetCurrentLine(itemEvent.Row - 1);
                    // The routing list returns rows of @DORBEFEN_BOM11, so the routing is read
                    // from that row's U_RtgCode field, not from Code.
                    udo.Lines.U_RtgCode = cfl_Event.SelectedObjects.GetValue("U_RtgCode", 0);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            finally
            {
                // Each return inside the try still unfreezes the form here.
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return "DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx);
        }
    }
}
