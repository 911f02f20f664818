/*
 * Handles item events for forms of type DORBEFEN_OlProdTepl, which is the only type HandleEvent
 * accepts. Most handlers follow one pattern: create an empty template document from the factory,
 * load it from the current form, select the matrix line for the event row (matrix rows start at 1,
 * lines at 0, hence Row - 1), then read or change that line and write the document back to the
 * form. Link presses open related forms by column. Choose-from-list events filter and fill BOM and
 * routing codes. A counter in the "Load" user data source suppresses matrix load events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.UI.Events.Enums;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateEventhandler : Core.UI.Events.ApplicationItemEvent
    {
        public OrderlessProductionTemplateEventhandler() : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The resize layout is read from an XML path built on Environment.CurrentDirectory, so
            // it depends on the process working directory at construction time.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int numberOfRows = 0;
                // The "Load" value works as a countdown. For example, "2" cancels this load and
                // becomes "1", the next load is cancelled and it becomes "0", and later loads
                // pass. A missing, non-numeric or zero value lets the event through.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out numberOfRows) && numberOfRows > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (numberOfRows - 1).ToString();
                }

            }
            catch
            {

            }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only a changed value in codeEdt triggers this. The form is loaded into the document
            // and written straight back, so the form is rewritten from the document's state for
            // the new code.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "codeEdt")
            {
                IOrderlessProductionTemplate orderlessTemplateForm = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OlProdTepl);
                (orderlessTemplateForm as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (orderlessTemplateForm as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Rows of 0 or less are ignored and keep the default link behaviour.
            if (itemEvent.Row > 0)
            {
                IOrderlessProductionTemplate orderlessTemplateForm = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OlProdTepl);
                (orderlessTemplateForm as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                orderlessTemplateForm.Lines.SetCurrentLine(itemEvent.Row - 1);
                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Lines with item type "H" open the bill of materials for the item and
                        // revision. Every other type opens the standard item master data form.
                        if (orderlessTemplateForm.Lines.U_ItemType == "H")
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(orderlessTemplateForm.Lines.U_ItemCode, orderlessTemplateForm.Lines.U_RevCode, false);

                        else
                            Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", orderlessTemplateForm.Lines.U_ItemCode);
                        // Cancelling the event stops the default link action, so only the form
                        // opened here appears. Columns not listed in this switch keep the default
                        // behaviour.
                        SetBubbleEvent(false);
                        break;
                    case "pcode":
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", orderlessTemplateForm.Lines.U_BomCode, API.Core.ObjectTypes.DORBEFEN_OBOM, false);
                        SetBubbleEvent(false);
                        break;
                    case "rcode":
                        API.UI.FormOpener.OpenItemDetails(orderlessTemplateForm.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        API.UI.FormOpener.OpenBillOfMaterialsTechnology(orderlessTemplateForm.Lines.U_ItemCode, orderlessTemplateForm.Lines.U_RevCode);
                        SetBubbleEvent(false);
                        break;
                }

            }

        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            // For the routing list, only "HR" lines may open it. The allowed routing codes are
            // those in @DORBEFEN_BOM11 whose Code equals the line's BOM code.
            if (cfl_Event.ChooseFromListUID == "DORBEFEN_ORTG")
            {
                IOrderlessProductionTemplate ortForm = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OlProdTepl);
                (ortForm as API.Core.UIUDOBean).LoadFromForm(form);
                ortForm.Lines.SetCurrentLine(itemEvent.Row - 1);
                if (ortForm.Lines.U_ItemType == "HR")
                {
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_BOM11";
                    qm.SetSimpleWhereFields("Code");
                    qm.SetSimpleResultFields("U_RtgCode");
                    List<string> rtgCodes = new List<string>();
                    using (var qcrs = qm.ExecuteSimpleParameters("", ortForm.Lines.U_BomCode))
                    {
                        // Each record contributes its first result field, U_RtgCode, and the
                        // cursor is advanced by hand.
                        for (int i = 0; i < qcrs.RecordCount; i++)
                        {
                            rtgCodes.Add(qcrs.Fields.Item(0).Value);
                            qcrs.MoveNext();
                        }
                        // If the BOM has no routings, the list is cancelled rather than shown
                        // unfiltered.
                        if (rtgCodes.Count == 0)
                        {
                            SetBubbleEvent(false);
                            return;

                        }
                        // The codes are combined with OR. For example, codes A and B limit the
                        // list to entries whose U_RtgCode is A or B.
                        Conditions cond = Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(rtgCodes.ToArray(), "U_RtgCode");
                        itemEvent.CurrentForm.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(cond);
                    }
                }
                else
                {
                    // Lines of any type other than "HR" cannot open the routing list.
                    SetBubbleEvent(false);
                }


            }
            else if (cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM.1")
            {
                IOrderlessProductionTemplate ort = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OlProdTepl);
                (ort as API.Core.UIUDOBean).LoadFromForm(form);
                ort.Lines.SetCurrentLine(itemEvent.Row - 1);
                // For "HR" lines, the BOM list is limited to entries whose U_ItemCode matches the
                // line's item. Other lines cannot open it.
                if (ort.Lines.U_ItemType == "HR")
                {
                    Conditions cond = Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(new string[] { ort.Lines.U_ItemCode }, "U_ItemCode");
                    itemEvent.CurrentForm.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(cond);
                }
                else
                {
                    SetBubbleEvent(false);
                }

            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;

            // Nothing is written when the list closes without a selection or when the form is in
            // find mode.
            if (cfl_Event.SelectedObjects == null)
                return;
            if (form.Mode == BoFormMode.fm_FIND_MODE)
                return;

            try
            {
                // The form stays frozen while it is rewritten, and the finally block unfreezes it
                // even if loading fails.
                form.Freeze(true);
                IOrderlessProductionTemplate orderlessTemplateForm = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OlProdTepl);
                if (cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM" || cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM.1")
                {
                    (orderlessTemplateForm as API.Core.UIUDOBean).LoadFromForm(form);
                    orderlessTemplateForm.Lines.SetCurrentLine(itemEvent.Row - 1);
                    // Both BOM lists write the Code of the first selected entry into the current
                    // line's BOM code. Any further selections are ignored.
                    orderlessTemplateForm.Lines.U_BomCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                    (orderlessTemplateForm as API.Core.UIUDOBean).LoadToForm(form);
                }
                else if (cfl_Event.ChooseFromListUID == "DORBEFEN_ORTG")
                {
                    (orderlessTemplateForm as API.Core.UIUDOBean).LoadFromForm(form);
                    orderlessTemplateForm.Lines.SetCurrentLine(itemEvent.Row - 1);
                    // Routing selections are taken from the U_RtgCode column, the same field the
                    // before-handler filters on.
                    orderlessTemplateForm.Lines.U_RtgCode = cfl_Event.SelectedObjects.GetValue("U_RtgCode", 0);
                    (orderlessTemplateForm as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Returns true only for this form type, so the handlers above see no other forms.
            return ("DORBEFEN_OlProdTepl").Equals(itemEvent.FormTypeEx);
        }
    }
}
