/*
 * Handles SAP Business One item events for the form type "DORBEFEN_OlProdTepl", which edits an
 * orderless production template with a lines matrix. Each handler creates a new template document
 * through UdoFactoryClass and fills it from the form with LoadFromForm. It then reads or changes
 * the current line and, when it edits, writes the document back with LoadToForm. Line-based
 * handlers turn the one-based matrix row into a zero-based line index. Choose-from-list handling
 * has two phases: the Before handler narrows or cancels the list based on the line's item type,
 * and the After handler copies the chosen code into the line.
 */
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
    using CylaLia.ProcessForce.API.Functionalities;
    using CylaLia.ProcessForce.API.Documents.Orders;
    using SAPbouiCOM;

    /// <summary>
    /// Keep this form type string the same as the one compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler() : base()
        {
            // Any exception from building the resize info propagates out of the constructor.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from the process's current directory, not from the
                // assembly location, so it depends on where the process was started.
                this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml");
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int x = 0;
                // The "Load" user data source works as a countdown. While it parses to a positive
                // number, each matrix load event is cancelled and the counter is lowered by one,
                // so "2" suppresses the next two loads and leaves "0". A value that is non-numeric
                // or zero lets the load go ahead.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out x) && x > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (x - 1).ToString();
                }

            }
            catch
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in "codeEdt" triggers this. The form is read into the
                // document and written straight back, so whatever the bean's load and write steps
                // do to the values appears on the form.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
                {
                    IOrderlessProductionTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.orderlessProductionTemplate) as IOrderlessProductionTemplate;
                    ((object)document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    ((object)document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }
		
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
          
            try
            {
                
                // Rows of zero or below are not matrix lines, so they are ignored.
                if (itemEvent.Row > 0)
                {
                    IOrderlessProductionTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.orderlessProductionTemplate) as IOrderlessProductionTemplate;
                    ((object)document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    // Matrix rows are one-based and document lines are zero-based: row 3 selects
                    // line index 2.
                    document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    switch (itemEvent.ColUID)
                    {
                        case "icode":
                            // Lines of item type "H" open the bill of materials for their item and
                            // revision. Every other type opens the standard item master data form.
                            if (document.Lines.U_ItemType == "H")
                            {
                                API.UI.FormOpener.OpenBillOfMaterials(document.Lines.U_ItemCode, document.Lines.U_RevCode, false);
                            }
                            else
                            {
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", document.Lines.U_ItemCode);
                            }
                            // Each handled column cancels the default link action. Any other
                            // column leaves the event to proceed as usual.
                            base.SetBubbleEvent(false);
                            break;

                        case "pcode":
                            // Opens master data form "DORBEFEN_2" for the line's BOM code.
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", document.Lines.U_BomCode, API.Core.ObjectTypes.object_BillOfMaterial, false);
                            base.SetBubbleEvent(false);
                            break;
                        case "rcode":
                            API.UI.FormOpener.OpenItemDetails(document.Lines.U_ItemCode);
                            base.SetBubbleEvent(false);
                            break;
                        case "rtcol":
                            // Opens the technology view for the line's item and revision.
                            API.UI.FormOpener.OpenBillOfMaterialsTechnology(document.Lines.U_ItemCode, document.Lines.U_RevCode);
                            base.SetBubbleEvent(false);
                            break;
                }

                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cflEvent = itemEvent.CFL_Event;
                // The routing list is only allowed for lines of item type "HR". For any other type
                // the list is cancelled.
                if (cflEvent.ChooseFromListUID == "DORBEFEN_ORTG")
                {
                    IOrderlessProductionTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.orderlessProductionTemplate) as IOrderlessProductionTemplate;
                    ((object)document as UIUDOBean).LoadFromForm(form);
                    document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    if (document.Lines.U_ItemType == "HR")
                    {
                        QueryManager qrManager = new QueryManager();
                        qrManager.SimpleTableName = "@DORBEFEN_BOM11";
                        qrManager.SetSimpleWhereFields("Code");
                        qrManager.SetSimpleResultFields("U_RtgCode");
                        var usedStagesCodes = new List<string>();
                        // The routing codes linked to the line's bill of materials are read from
                        // @DORBEFEN_BOM11, looked up by its Code.
                        using (CTRecordset rcs = qrManager.ExecuteSimpleParameters("", document.Lines.U_BomCode))
                        {
                            // Only the first field of each record, U_RtgCode, is collected.
                            for (int i = 0; i < rcs.RecordCount; i++)
                            {
                                usedStagesCodes.Add(rcs.Fields.Item(0).Value);
                                rcs.MoveNext();
                            }

                            // When the BOM has no routings the list is cancelled rather than shown
                            // without a filter.
                            if (usedStagesCodes.Count == 0)
                            {
                                base.SetBubbleEvent(false);
                                return;
                            }
                            // The conditions are OR-ed, so the list offers only rows whose
                            // U_RtgCode equals one of the collected codes.
                            var conditions = ChooseFromListConditionTools.AddOrConditions(usedStagesCodes.ToArray(), "U_RtgCode");
                            itemEvent.CurrentForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(conditions);
                        }
                    }
                    else
                    {
                        base.SetBubbleEvent(false);
                    }
                }
                // This is a separate if rather than an else-if; both checks run, but a list UID
                // can match only one of them.
                if (cflEvent.ChooseFromListUID == "DORBEFEN_OBOM.1")
                {
                    IOrderlessProductionTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.orderlessProductionTemplate) as IOrderlessProductionTemplate;
                    ((object)document as UIUDOBean).LoadFromForm(form);
                    document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    if (document.Lines.U_ItemType == "HR")
                    {
                        // Limits the BOM list to entries whose U_ItemCode equals the current
                        // line's item code.
                        var conditions = ChooseFromListConditionTools.AddOrConditions(new string[] { document.Lines.U_ItemCode }, "U_ItemCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(conditions);
                    }
                    else
                    {
                        base.SetBubbleEvent(false);
                    }

                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cflEvent = itemEvent.CFL_Event;

                // If nothing was selected, the form is left untouched.
                if (cflEvent.SelectedObjects == null) return;
                // In find mode the selection is left to the form's own handling and is not written
                // into the document.
                if(form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // The form stays frozen while the document is read and written back. The
                        // finally block unfreezes it even after the early return below.
                        form.Freeze(true);
                        IOrderlessProductionTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.orderlessProductionTemplate) as IOrderlessProductionTemplate;
                        // Both BOM lists write into the line's U_BomCode.
                        if (cflEvent.ChooseFromListUID == "DORBEFEN_OBOM" || cflEvent.ChooseFromListUID == "DORBEFEN_OBOM.1")
                        {
                            ((object)document as UIUDOBean).LoadFromForm(form);
                            document.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // Only the first selected row is used, taking its "Code" column.
                            document.Lines.U_BomCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                            ((object)document as UIUDOBean).LoadToForm(form);

                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "DORBEFEN_ORTG")
                        {
                            ((object)document as UIUDOBean).LoadFromForm(form);
                            document.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // The routing list supplies U_RtgCode, taken from the first selected
                            // row.
                            document.Lines.U_RtgCode = cflEvent.SelectedObjects.GetValue("U_RtgCode", 0);
                            ((object)document as UIUDOBean).LoadToForm(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }              
            }
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type are routed to this handler.
            return "DORBEFEN_OlProdTepl".Equals(itemEvent.FormTypeEx);
        }
    }
}
