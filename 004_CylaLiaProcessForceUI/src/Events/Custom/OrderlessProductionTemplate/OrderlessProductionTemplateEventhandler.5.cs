/*
 * Handles item events for forms of type "DORBEFEN_OlProdTepl": it limits matrix loads, reloads the
 * document when the code field changes, opens linked forms from matrix cells, and filters and
 * applies choose-from-list picks for one matrix line. Most handlers build a new template document
 * from the factory, copy the form's current state into it with LoadFromForm, and move to the
 * clicked line. Where a handler changes data, LoadToForm writes the whole document back to the
 * form. SetBubbleEvent(false) cancels the default behaviour, and HandleEvent decides which forms
 * reach these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    /// <summary>
    /// Eventhandler for OrderlessProductionTemplateForm
    /// </summary>
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler()
        {
            // Resize info is built once per handler instance, from the form's XML definition.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path starts at the process's current directory, so a different working directory
            // points to a different file.
            this.formresizer = new FormResizeInfo(string.Concat(System.Environment.CurrentDirectory,
                                                    @"\UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml"));
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                int load = 0;
                // The "Load" user data source works as a countdown: while it is positive, each
                // matrix load is cancelled and the counter drops by one. For example, "2" cancels
                // the next two loads and leaves "0". A non-numeric value or zero lets the load go
                // ahead.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                {
                    // Any exception in this block is swallowed, so a failure here never blocks the
                    // load.
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }

        /// <summary>
        /// Reloads the document into the form when the code field has been changed.
        /// </summary>
        /// <param name="FormUID">Current from UID</param>
        /// <param name="itemEvent">Current forms</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value really changed and only for codeEdt; reading the form into
            // the document and writing it back refreshes the form for the new code.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
            {
                IOrderlessProductionTemplate line = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        /// <summary>
        /// Opens linked forms when pressed on cells that are set as links in the xml of form
        /// </summary>
        /// <param name="FormUID">Current from UID</param>
        /// <param name="itemEvent">Current forms</param>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Row 0 or below is ignored, so only matrix rows trigger a link.
            if (itemEvent.Row > 0)
            {
                IOrderlessProductionTemplate line = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // Matrix rows start at 1 and Lines starts at 0, so row 3 selects line index 2.
                line.Lines.SetCurrentLine(itemEvent.Row - 1);
                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // For item type "H" the bill of materials is opened with the line's
                        // revision; for any other type the item master data form is opened.
                        if (line.Lines.U_ItemType == "H")
                        {
                            FormOpener.OpenBillOfMaterials(line.Lines.U_ItemCode, line.Lines.U_RevCode);
                        }
                        else
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", line.Lines.U_ItemCode);
                        }
                        // Each handled column cancels the default link action; columns not listed
                        // here keep the default behaviour.
                        this.SetBubbleEvent(false);
                        break;
                    case "pcode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", line.Lines.U_BomCode, ObjectTypes.BillOfMaterial, false);
                        this.SetBubbleEvent(false);
                        break;
                    case "rcode":
                        FormOpener.OpenItemDetails(line.Lines.U_ItemCode);
                        this.SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        FormOpener.OpenBillOfMaterialsTechnology(line.Lines.U_ItemCode, line.Lines.U_RevCode);
                        this.SetBubbleEvent(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Filters chalues in choose form list using matrix line data
        /// </summary>
        /// <param name="FormUID">Current from UID</param>
        /// <param name="itemEvent">Current forms</param>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            // The routing list opens only for lines whose U_ItemType is "HR"; any other type
            // cancels it.
            if (cfl_event.ChooseFromListUID == "DORBEFEN_ORTG")
            {
                IOrderlessProductionTemplate line = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                line.Lines.SetCurrentLine(itemEvent.Row - 1);
                if (line.Lines.U_ItemType == "HR")
                {
                    QueryManager qm = new QueryManager();
                    // The query reads U_RtgCode from "@DORBEFEN_BOM11" rows whose Code equals the
                    // line's BOM code.
                    qm.SimpleTableName = "@DORBEFEN_BOM11";
                    qm.SetSimpleWhereFields("Code");
                    qm.SetSimpleResultFields("U_RtgCode");
                    List<string> lst = new List<string>();
                    // The recordset is disposed by the using block once the codes are collected.
                    using (CTRecordset cr = qm.ExecuteSimpleParameters("", line.Lines.U_BomCode))
                    {
                        for (int i = 0; i < cr.RecordCount; i++)
                        {
                            lst.Add(cr.Fields.Item(0).Value);
                            cr.MoveNext();
                        }
                        // If the BOM has no routings, the list is cancelled rather than shown
                        // unfiltered.
                        if (lst.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                            return;
                        }
                        // Conditions are built from the collected codes on U_RtgCode and set on
                        // this list before it opens.
                        Conditions cond = ChooseFromListConditionTools.AddOrConditions(lst.ToArray(), "U_RtgCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(cfl_event.ChooseFromListUID).SetConditions(cond);
                    }
                }
                else
                {
                    this.SetBubbleEvent(false);
                }
            }
            else if (cfl_event.ChooseFromListUID == "DORBEFEN_OBOM.1")
            {
                // The second BOM list is limited to BOMs whose U_ItemCode matches the line's item,
                // and it only opens for "HR" lines.
                IOrderlessProductionTemplate line = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                line.Lines.SetCurrentLine(itemEvent.Row - 1);
                if (line.Lines.U_ItemType == "HR")
                {
                    Conditions cond = ChooseFromListConditionTools.AddOrConditions(new string[] { line.Lines.U_ItemCode }, "U_ItemCode");
                    itemEvent.CurrentForm.ChooseFromLists.Item(cfl_event.ChooseFromListUID).SetConditions(cond);
                }
                else
                {
                    this.SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Loads data into line. When choosing from CFL BOM / Technology
        /// Updates whole line
        /// </summary>
        /// <param name="FormUID">Current from UID</param>
        /// <param name="itemEvent">Current forms</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            // Nothing is applied when the selection is null or the form is in find mode.
            if (cfl_event.SelectedObjects != null && form.Mode != BoFormMode.fm_FIND_MODE)
            {
                try
                {
                    // Freezing stops repaints while the document is written back; the finally
                    // block unfreezes the form even after the early return or an exception.
                    form.Freeze(true);
                    IOrderlessProductionTemplate line = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate);
                    if (cfl_event.ChooseFromListUID == "DORBEFEN_OBOM" || cfl_event.ChooseFromListUID == "DORBEFEN_OBOM.1")
                    {
                        (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        line.Lines.SetCurrentLine(itemEvent.Row - 1);
                        // Only the first selected row (index 0) is used, and its "Code" becomes
                        // the line's BOM code.
                        line.Lines.U_BomCode = cfl_event.SelectedObjects.GetValue("Code", 0);
                        (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Returning here still runs the finally block, so the form is unfrozen.
                        return;
                    }
                    if (cfl_event.ChooseFromListUID == "DORBEFEN_ORTG")
                    {
                        (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        line.Lines.SetCurrentLine(itemEvent.Row - 1);
                        // The routing code is taken from the selection's U_RtgCode column; any
                        // other list leaves the form unchanged.
                        line.Lines.U_RtgCode = cfl_event.SelectedObjects.GetValue("U_RtgCode", 0);
                        (line as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Comparing on the literal means a null FormTypeEx simply returns false.
            return "DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx);
        }
    }
}
