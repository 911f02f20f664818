/*
 * Handles item events for one order-free production template form, whose type is checked in
 * HandleEvent. A numeric "Load" user data source counts down and suppresses matrix loads. Other
 * handlers react to edits, link clicks and choose-from-list picks. Most of them build a fresh
 * template document with UdoFactoryClass and read it from the form with LoadFromForm. They then
 * move to the event's matrix line and, where a value changes, write the document back with
 * LoadToForm. Apart from the form itself and its data sources, no state is kept between events.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Utils;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using System.Linq;
using PostSharp;
using CylaLia.ProcessForce.API.BOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateEventhandler : ApplicationItemEvent

    {
        public OrderlessProductionTemplateEventhandler()
        {
            InitializeFormResizeInfo();

        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process working directory, so the layout file must
            // sit under UI\Forms\Custom\OrderlessProductionTemplate relative to wherever the
            // process was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OrderlessProductionTemplate\\OrderlessProductionTemplateForm.xml");
        }



        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Any exception from reading or writing the counter is swallowed rather than surfaced
            // to the user.
            try
            {
                // "Load" works as a countdown. For example, "2" cancels this load and stores "1",
                // the next load stores "0", and the third goes ahead. An empty or non-numeric
                // value fails TryParse and lets the load through.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out int load) && load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value in codeEdt actually changed. The form is read into a new
            // document and written straight back to the same form, with no field set in between.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
            {
                IOrderlessProductionTemplate OrderlessProductionTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (OrderlessProductionTemplate as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Rows below 1 are ignored. Matrix rows are 1-based while document lines are 0-based,
            // so row 3 selects line index 2.
            if (itemEvent.Row > 0)
            {

                IOrderlessProductionTemplate OrderlessProductionTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                OrderlessProductionTemplate.Lines.SetCurrentLine(itemEvent.Row - 1);

                switch (itemEvent.ColUID)
                {

                    case "icode":
                        // Lines of type "H" open the bill of materials for the line's item and
                        // revision. Any other type opens the standard item master for the item
                        // code.
                        if (OrderlessProductionTemplate.Lines.U_ItemType == "H")
                            FormOpener.OpenBillOfMaterials(OrderlessProductionTemplate.Lines.U_ItemCode, OrderlessProductionTemplate.Lines.U_RevCode, false);
                        else
                            Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", OrderlessProductionTemplate.Lines.U_ItemCode);
                        // Cancelling the event stops the default link action, so only the form
                        // opened above appears.
                        SetBubbleEvent(false);
                        return;
                    case "pcode":
                        // The product column opens master data form DORBEFEN_2 for the line's bill
                        // code.
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", OrderlessProductionTemplate.Lines.U_BomCode, ObjectTypes.BillOfMaterial, false);
                        SetBubbleEvent(false);
                        return;

                    case "rcode":
                        FormOpener.OpenItemDetails(OrderlessProductionTemplate.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        return;

                    case "rtcol":
                        FormOpener.OpenBillOfMaterialsTechnology(OrderlessProductionTemplate.Lines.U_ItemCode, OrderlessProductionTemplate.Lines.U_RevCode);
                        SetBubbleEvent(false);
                        return;

                    // Columns not listed keep the default link behaviour.
                    default:

                        break;

                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;

            // The routing list may only open on lines of type "HR". Other line types cancel it in
            // the else branch below.
            if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_ORTG")
            {
                IOrderlessProductionTemplate OrderlessProductionTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(form);
                OrderlessProductionTemplate.Lines.SetCurrentLine(itemEvent.Row - 1);

                if (OrderlessProductionTemplate.Lines.U_ItemType == "HR")
                {
                    // Collects every U_RtgCode stored in @DORBEFEN_BOM11 under a Code equal to the
                    // line's bill code.
                    QueryManager q = new QueryManager();
                    q.SimpleTableName = "@DORBEFEN_BOM11";
                    q.SetSimpleWhereFields(new string[] { "Code" });
                    q.SetSimpleResultFields(new string[] { "U_RtgCode" });
                    List<string> RTGCode = new List<string>();

                    using (var rs = q.ExecuteSimpleParameters(string.Empty, new object[] { OrderlessProductionTemplate.Lines.U_BomCode }))
                    {
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            RTGCode.Add(rs.Fields.Item(0).Value);
                            rs.MoveNext();
                        }

                        // When the bill has no routings, the list is not opened at all rather than
                        // shown unfiltered.
                        if (RTGCode.Count == 0)
                        {
                            SetBubbleEvent(false);
                            return;
                        }

                        // Restricts the routing list to the routings recorded for the line's bill
                        // in @DORBEFEN_BOM11.
                        var conditions = ChooseFromListConditionTools.AddOrConditions(RTGCode.ToArray(), "U_RtgCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(conditions);
                    }
                }
                else
                {
                    SetBubbleEvent(false);
                }
            }

            // This check is separate from the one above, but a list ID matches at most one of
            // them. For "HR" lines, the bill list is limited to bills whose U_ItemCode equals the
            // line's item. Other line types cancel it.
            if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_OBOM.1")
            {
                IOrderlessProductionTemplate OrderlessProductionTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(form);
                OrderlessProductionTemplate.Lines.SetCurrentLine(itemEvent.Row - 1);

                if (OrderlessProductionTemplate.Lines.U_ItemType == "HR")
                {
                    var conditions = ChooseFromListConditionTools.AddOrConditions(new string[] { OrderlessProductionTemplate.Lines.U_ItemCode }, "U_ItemCode");
                    itemEvent.CurrentForm.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(conditions);
                }
                else
                {
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;


            // SelectedObjects is null when nothing was chosen, and find mode is skipped, so
            // nothing is written back in either case.
            if (chooseFromListEvent.SelectedObjects == null) return;
            if (form.Mode == BoFormMode.fm_FIND_MODE) return;

            try
            {
                // The form stays frozen while the document is rewritten. The finally block
                // unfreezes it even on the early return after the bill branch.
                form.Freeze(true);
                IOrderlessProductionTemplate OrderlessProductionTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);

                // Both bill lists, header and line, share the same handling, which always writes
                // into the line at the event's row.
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_OBOM" || chooseFromListEvent.ChooseFromListUID == "DORBEFEN_OBOM.1")
                {
                    (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(form);
                    OrderlessProductionTemplate.Lines.SetCurrentLine(itemEvent.Row - 1);
                    // Only the first selected row is used. Further selections are ignored.
                    OrderlessProductionTemplate.Lines.U_BomCode = chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                    (OrderlessProductionTemplate as UIUDOBean).LoadToForm(form);
                    return;
                }

                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_ORTG")
                {
                    (OrderlessProductionTemplate as UIUDOBean).LoadFromForm(form);
                    OrderlessProductionTemplate.Lines.SetCurrentLine(itemEvent.Row - 1);
                    // The routing code is taken from the selection's U_RtgCode column and stored
                    // on the same line.
                    OrderlessProductionTemplate.Lines.U_RtgCode = chooseFromListEvent.SelectedObjects.GetValue("U_RtgCode", 0);
                    (OrderlessProductionTemplate as UIUDOBean).LoadToForm(form);
                }
            }
            finally
            {
                form.Freeze(false);
            }


        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this exact type reach the handlers above.
            return ("DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx));
        }
    }
}
