/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_OlProdTepl",
 * which HandleEvent checks. Most handlers share one pattern: create an empty orderless production
 * template document through the factory, fill it from the current form with LoadFromForm, and
 * point its Lines at the event row. They then read or change that line and, where needed, write
 * the document back with LoadToForm. Before-handlers on lists and links either narrow a
 * choose-from-list, open a related form, or cancel the default action through
 * SetBubbleEvent(false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.BillOfMaterial;


namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler()
        {
            InitializeFormResizeInfo();
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current working directory, so the
            // file is found only when the program runs from the folder that holds the UI
            // subfolder.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml");
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sourceForm = itemEvent.CurrentForm;
            try
            {
                int LoadsAwaiting;

                try
                {

                    LoadsAwaiting = 0;

                    // The "Load" user data source works as a countdown of matrix loads to
                    // suppress: a value of "2" cancels this load and becomes "1", then "0", after
                    // which loads go through. A non-numeric value makes TryParse fail, and any
                    // exception from Item is swallowed by the empty catch; in both cases the load
                    // proceeds.
                    if (int.TryParse(sourceForm.DataSources.UserDataSources.Item("Load").Value, out LoadsAwaiting))
                        if (LoadsAwaiting > 0)
                        {
                            this.SetBubbleEvent(false);
                            sourceForm.DataSources.UserDataSources.Item("Load").Value = (LoadsAwaiting - 1).ToString();
                        }
                }
                catch { }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Runs only when the "codeEdt" item's value actually changed. The form is read
                // into the document and at once written back, so the form shows whatever the
                // document's load logic produces for the new code.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
                {

                    IOrderlessProductionTemplate OPT = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionTemplate);
                    (OPT as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (OPT as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rows of 0 or less are ignored, so nothing opens for them and the default link
                // behaviour is kept.
                if (itemEvent.Row > 0)
                {
                    IOrderlessProductionTemplate OPT = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionTemplate);
                    (OPT as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    // Matrix rows count from 1 while document lines count from 0, so row 3 selects
                    // line index 2.
                    OPT.Lines.SetCurrentLine(itemEvent.Row - 1);
                    switch (itemEvent.ColUID)
                    {
                        case "icode":

                            // On the item column, lines of type "H" open the bill of materials for
                            // the item and revision; any other type opens the standard item master
                            // form for the item code.
                            if (OPT.Lines.U_ItemType == "H")
                                FormOpener.OpenBillOfMaterials(OPT.Lines.U_ItemCode, OPT.Lines.U_RevCode, false);
                            else
                                CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", OPT.Lines.U_ItemCode);

                            // Cancelling the event stops the default link action, so only the form
                            // opened above appears; a column not listed below keeps the default
                            // behaviour.
                            this.SetBubbleEvent(false);
                            break;
                        case "pcode":
                            // The master data form is opened for the line's BOM code.
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", OPT.Lines.U_BomCode, API.Core.ObjectTypes.BillOfMaterialTechnologyTemplate, false);
                            this.SetBubbleEvent(false);
                            break;
                        case "rcode":
                            FormOpener.OpenItemDetails(OPT.Lines.U_ItemCode);
                            this.SetBubbleEvent(false);
                            break;
                        case "rtcol":
                            FormOpener.OpenBillOfMaterialsTechnology(OPT.Lines.U_ItemCode, OPT.Lines.U_RevCode);
                            this.SetBubbleEvent(false);
                            break;

                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent mycfl = itemEvent.CFL_Event;

            try
            {
                // The routing list opens only for lines of type "HR". It queries @DORBEFEN_BOM11
                // for rows whose Code equals the line's BOM code, then limits the list to those
                // U_RtgCode values. If the query returns no rows, or the line type differs, the
                // list is cancelled.
                if (mycfl.ChooseFromListUID == "DORBEFEN_ORTG")
                {
                    IOrderlessProductionTemplate OPT = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionTemplate);
                    (OPT as API.Core.UIUDOBean).LoadFromForm(currentForm);
                    OPT.Lines.SetCurrentLine(itemEvent.Row - 1);
                    if (OPT.Lines.U_ItemType == "HR")
                    {
                        QueryManager queryManager = new QueryManager();
                        queryManager.SimpleTableName = "@DORBEFEN_BOM11";
                        queryManager.SetSimpleWhereFields("Code");
                        queryManager.SetSimpleResultFields("U_RtgCode");

                        List<string> RtgsCodes = new List<string>();
                        using (CTRecordset rset = queryManager.ExecuteSimpleParameters("", OPT.Lines.U_BomCode))
                        {
                            // Reads the first result field of each of the RecordCount rows,
                            // advancing the recordset with MoveNext after each one.
                            for (int i = 0; i < rset.RecordCount; i++)
                            {
                                RtgsCodes.Add(rset.Fields.Item(0).Value);
                                rset.MoveNext();
                             }
                            if(RtgsCodes.Count > 0)
                            {
                                var cons = ChooseFromListConditionTools.AddOrConditions(RtgsCodes.ToArray(), "U_RtgCode");
                                itemEvent.CurrentForm.ChooseFromLists.Item(mycfl.ChooseFromListUID).SetConditions(cons);
                            }else
                                this.SetBubbleEvent(false);
                        }
                    }
                    else
                        this.SetBubbleEvent(false);

                }
                // The "DORBEFEN_OBOM.1" list, again only for "HR" lines, is restricted to BOMs
                // whose U_ItemCode equals the line's item code. Lines of any other type have the
                // list cancelled.
                if (mycfl.ChooseFromListUID == "DORBEFEN_OBOM.1")
                {
                    IOrderlessProductionTemplate OPT = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionTemplate);
                    (OPT as API.Core.UIUDOBean).LoadFromForm(currentForm);
                    OPT.Lines.SetCurrentLine(itemEvent.Row - 1);
                    if (OPT.Lines.U_ItemType == "HR")
                    {
                        var cons = ChooseFromListConditionTools.AddOrConditions(new string[] { OPT.Lines.U_ItemCode }, "U_ItemCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(mycfl.ChooseFromListUID).SetConditions(cons);
                    }else
                        this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent mycfl = itemEvent.CFL_Event;

            // Nothing happens when the list was closed with no selection, or when the form is in
            // find mode.
            if (mycfl.SelectedObjects != null && currentForm.Mode != BoFormMode.fm_FIND_MODE)
            {
                try
                {
                    // Freezing prevents redraws during the read and write round trip, and the
                    // finally block unfreezes the form even when an exception is rethrown.
                    currentForm.Freeze(true);
                    IOrderlessProductionTemplate OPT = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionTemplate);
                    if (mycfl.ChooseFromListUID == "DORBEFEN_OBOM" || mycfl.ChooseFromListUID == "DORBEFEN_OBOM.1")
                    {

                        (OPT as API.Core.UIUDOBean).LoadFromForm(currentForm);
                        OPT.Lines.SetCurrentLine(itemEvent.Row - 1);
                        // Only the first selected row's "Code" is taken, so a multi-selection
                        // keeps just index 0.
                        OPT.Lines.U_BomCode = mycfl.SelectedObjects.GetValue("Code", 0);
                        (OPT as API.Core.UIUDOBean).LoadToForm(currentForm);
                    }
                    else if (mycfl.ChooseFromListUID == "DORBEFEN_ORTG")
                    {

                        (OPT as API.Core.UIUDOBean).LoadFromForm(currentForm);
                        OPT.Lines.SetCurrentLine(itemEvent.Row - 1);
                        // For the routing list, the stored value is the selected row's U_RtgCode
                        // column rather than its Code.
                        OPT.Lines.U_RtgCode = mycfl.SelectedObjects.GetValue("U_RtgCode", 0);
                        (OPT as API.Core.UIUDOBean).LoadToForm(currentForm);

                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }


        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)

        {
            // Calling Equals on the literal makes a null FormTypeEx simply return false; the
            // comparison is case-sensitive.
            return "DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx);
        }

    }
}
