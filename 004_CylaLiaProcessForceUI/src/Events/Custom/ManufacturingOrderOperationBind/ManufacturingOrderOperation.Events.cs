/*
 * Handles the item events of the form that binds manufacturing order components to routing
 * operations, with the order bean kept in FormDataHolder under "udo" for the form's UniqueID.
 * Button presses go to helpers that add, delete or clear selected input and output rows, with
 * picture-box images swapped between the press and its release. Before the OK button bubbles in
 * update mode, every component must have ratios summing to about 1 and quantities summing to about
 * its full quantity. Only then are the property grid values written back to the bean and loaded
 * into the parent form named in "FatherUID". The handler also limits the word-code
 * choose-from-list to the row's property and can split a component evenly across its operations.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Service.ProgressBar;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Helpers;
using CylaLia.ProcessForce.API.Documents.Absence;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.AddonEvent;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.Translations;
using MessageBox = System.Windows.Forms.MessageBox;
using DataType = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrderRoutingOperationInputOutput;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML is found relative to the process working directory, so resizing
            // depends on that directory holding the UI folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form CurrentForm = itemEvent.CurrentForm;
            // A hidden form is not resized; Resize receives the form by reference.
            if (!CurrentForm.Visible) return;
            formresizer.Resize(ref CurrentForm);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel runs on every click, before any item-specific handling.
            SwitchPanel(itemEvent);
            switch (itemEvent.ItemUID)
            {
                case "OBOpGrd":
                    switch (itemEvent.ColUID)
                    {
                        // Only a click on the row header of OBOpGrd counts as a change of
                        // operation selection; clicks on grid cells do nothing here.
                        case "RowsHeader":
                            OperationGridSelectionChanged(itemEvent.CurrentForm);
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form CurrentForm = itemEvent.CurrentForm;
            // Before a press the four add/delete buttons show the "2" variant of their image. Any
            // failure, such as a Specific that is not a PictureBox and so yields null, is
            // swallowed so the press still goes on.
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "AddInBtn":
                        {
                            PictureBox PictureBox = CurrentForm.Items.Item("AddInBtn").Specific as PictureBox;
                            PictureBox.Picture = Path.Combine(Environment.CurrentDirectory,"UI\\Images\\add2.bmp");
                            break;
                        }
                    case "AddOutBtn":
                        {
                            PictureBox PictureBox = CurrentForm.Items.Item("AddOutBtn").Specific as PictureBox;
                            PictureBox.Picture = Path.Combine(Environment.CurrentDirectory,"UI\\Images\\add2.bmp");
                            break;
                        }
                    case "DelInBtn":
                        {
                            PictureBox PictureBox = CurrentForm.Items.Item("DelInBtn").Specific as PictureBox;
                            PictureBox.Picture = Path.Combine(Environment.CurrentDirectory,"UI\\Images\\del2.bmp");
                            break;
                        }
                    case "DelOutBtn":
                        {
                            PictureBox PictureBox = CurrentForm.Items.Item("DelOutBtn").Specific as PictureBox;
                            PictureBox.Picture = Path.Combine(Environment.CurrentDirectory,"UI\\Images\\del2.bmp");
                            break;
                        }
                }
            }
            catch (Exception)
            {

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form CurrentForm = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "AddInBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        // The row change runs first and the normal image is set back only after it
                        // returns.
                        AddItemToSelectedItemsIN(CurrentForm);
                        PictureBox PictureBox = CurrentForm.Items.Item("AddInBtn").Specific as PictureBox;
                        PictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add.bmp");
                        break;
                    }
                case "AddOutBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        AddItemToSelectedItemsOUT(CurrentForm);
                        PictureBox PictureBox = CurrentForm.Items.Item("AddOutBtn").Specific as PictureBox;
                        PictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add.bmp");
                        break;
                    }
                case "DelInBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        DelItemToSelectedItemsIN(CurrentForm);

                        PictureBox PictureBox = CurrentForm.Items.Item("DelInBtn").Specific as PictureBox;
                        PictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del.bmp");
                        break;
                    }
                case "DelOutBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        DelItemToSelectedItemsOUT(CurrentForm);
                        PictureBox PictureBox = CurrentForm.Items.Item("DelOutBtn").Specific as PictureBox;
                        PictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del.bmp");
                        break;
                    }
                case "ClrInBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        ClarSelectedInItems(CurrentForm);
                        break;
                    }
                case "ClrOutBtn":
                    {
                        CurrentForm = itemEvent.CurrentForm;
                        ClarSelectedOutItems(CurrentForm);
                        break;
                    }
                case "OBSelInGrd":
                case "OBSelOutGr":
                    {
                        // For both selected-item grids only the U_InTimeCalc column is handled,
                        // and only on data rows; a negative Row is the column header.
                        if (itemEvent.ColUID == "U_InTimeCalc" && itemEvent.Row >= 0)
                        {
                            TimeCalculationCbChecked(FormUID, itemEvent);
                        }

                        break;
                    }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" is the form's OK/Update button. OnOkClick runs only if validation passes; a
            // failed check has already cancelled bubbling, so the form stays open in update mode.
            if (itemEvent.ItemUID == "1")
            {
                if (ValidateIfRatioEqualsOneOrQuantityEqualsFullQuantity(itemEvent.CurrentForm))
                    OnOkClick(itemEvent);
            }
        }

        /// <summary>
        /// Checks run only in update mode; other modes return true untouched. Each component group
        /// must have a ratio sum within 0.99 to 1.01 and a quantity sum within 1% of the full
        /// quantity. Example: three rows of 0.33 sum to 0.99 and pass, 0.32 each sum to 0.96 and
        /// fail. With a full quantity of 100, a sum of 98.5 fails and 99.5 passes. The first
        /// failing group stops the loop.
        /// </summary>
        private bool ValidateIfRatioEqualsOneOrQuantityEqualsFullQuantity(Form form)
        {
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                IManufacturingOrder Mo = FormDataHolder.GetResource(form.UniqueID, "udo");
                // Components are grouped by item type plus base line, so each group is every row
                // bound to one order component across all operations; the key is built from both
                // values as strings. Only filled rows count (the add buttons leave an empty one to fill).
                var components = Mo.RoutingOperationInputOutput.Where(x => ((ChildBeans)x).IsRowFilled()).GroupBy(x => x.U_ItemType.ToString() + x.U_BaseLine.ToString()).ToList();

                for (int i = 0; i < components.Count(); i++)
                {
                    // The ratio check comes first, so a group wrong in both ratio and quantity
                    // reports only the ratio message.
                    if (components[i].Sum(x => x.U_Ratio) > 1.01 || components[i].Sum(x => x.U_Ratio) < 0.99)
                    {
                        var error = components[i].First();
                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_SumIsNotEqual2", new object[] { error.U_ItemCode, error.U_ItemType, error.U_BaseLine }), BoMessageTime.bmt_Medium, true);
                        SetBubbleEvent(false);
                        return false;
                    }

                    // All rows in a group share item type and base line, so the first row is
                    // enough to look up the full quantity.
                    var fullQuantity = GetFullQuantityOfMOComponent(Mo, components[i].First().U_ItemType.ToString(), components[i].First().U_BaseLine);
                    if (components[i].Sum(x => x.U_Quantity) > fullQuantity * 1.01 ||
                        components[i].Sum(x => x.U_Quantity) < fullQuantity * 0.99)
                    {
                        var error = components[i].First();
                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QtyIsNotEqual2", new object[] { error.U_ItemCode, error.U_ItemType, error.U_BaseLine }), BoMessageTime.bmt_Medium, true);
                        SetBubbleEvent(false);
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// SetValuesToProperties copies the property grid values into the bean before the bean is
        /// loaded into the parent, so the parent receives the edited properties too.
        /// </summary>
        private void OnOkClick(PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                DataSource ds = itemEvent.CurrentForm.DataSources;
                DataTables dts = ds.DataTables;
                UserDataSources uds = ds.UserDataSources;

                var Dt = dts.Item("OBPprpDT");
                var FatherUid = uds.Item("FatherUID").Value.Trim();

                SetValuesToProperties(Dt, itemEvent.FormUID);

                Form f = null;
                try
                {
                    // A parent form that is no longer open makes Forms.Item throw; the exception
                    // is swallowed, f stays null and nothing is pushed back.
                    f = ConnectionHolder.Application.Forms.Item(FatherUid);
                }
                catch
                {

                }

                if (f != null)
                {
                    UIUDOBean bean = FormDataHolder.GetResource(itemEvent.FormUID, "udo");
                    bean.LoadToForm(f);
                    // A parent in OK mode is moved to update mode so the loaded changes can be
                    // saved there; any other mode is left as it is.
                    if (f.Mode == BoFormMode.fm_OK_MODE)
                        f.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
        }

        #region Matrix link Pressed Before

        /// <summary>
        /// The link arrow in the U_WordCode column of the property grid opens the operation word
        /// master data record instead of the default link target, and the default handling is
        /// cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Item item = form.Items.Item(itemEvent.ItemUID);

            if (itemEvent.ItemUID == "OBPprpGrp" && itemEvent.ColUID == "U_WordCode")
            {
                Grid g = form.Items.Item("OBPprpGrp").Specific as Grid;
                // The visual grid row is converted to its data table row before the value is read.
                int rowIndex = g.GetDataTableRowIndex(itemEvent.Row);
				// The word code is resolved to the Code key of the matching @DORBEFEN_OWRD row;
				// with no match an empty string is passed to the opener.
				string parentUid = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", g.DataTable.GetValue("U_WordCode", rowIndex));
				FormOpener.OpenMasterDataForm("DORBEFEN_34", parentUid, ObjectTypes.OperationWordsUDO, false);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs a one-field query selecting Code where Field equals Value. It returns the first
        /// record's Code, so duplicates resolve to whichever record comes first, and it returns an
        /// empty string when nothing matches.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { Field });

            using (var r = qm.ExecuteSimpleParameters(string.Empty, new object[] { Value }))
            {
                if (r.RecordCount == 0)
                    return string.Empty;
                return r.Fields.Item("Code").Value;
            }
        }

        #endregion

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        { 
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            String cflName = oCFLEvento.ChooseFromListUID;

            if (cflName == "MOR_OPR_BND_PRP_WRD_CODE_CFL")
            {
               var dt = form.DataSources.DataTables.Item("OBPprpDT");

               var CodesToShow = new List<string>();

               Grid g = form.Items.Item("OBPprpGrp").Specific as Grid;
               // The property code is read from the data table row behind the grid row the list
               // was opened from.
               string prpCode = dt.GetValue("U_PrpCode", g.GetDataTableRowIndex(oCFLEvento.Row));
                using (var codes = Query.TechnologyQueries.GetOperationIOPropertyWordsCodes(string.Empty, prpCode))
                {
                       for (int i = 0; i < codes.RecordCount; i++)
                    {
                        CodesToShow.Add(codes.Fields.Item("U_WordCode").Value);
                        codes.MoveNext();
                    }
                }

                // With no word codes for this property the list is not opened, though conditions
                // are still set below.
                if (CodesToShow.Count == 0)
                    SetBubbleEvent(false);

                // The allowed codes are joined as U_WordCode equality conditions combined with OR.
                form.ChooseFromLists.Item(oCFLEvento.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(CodesToShow.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
            }
        }

        /// <summary>
        /// Splits each listed component evenly across its filled rows that match the tuple's
        /// routing code, item type and base line. Rows are taken in U_RtgOprCode order, each gets
        /// the floored even share, and the last row absorbs the remainder, so ratios total exactly
        /// 1 and quantities total the full quantity. Nothing changes when
        /// ItemUtils.CanAutoCalcRatio rejects the method value.
        /// </summary>
        private void CalculateRatioAuto(IManufacturingOrder mor, List<Tuple<string, ManufacturingComponentType, int>> ratiosToCalculate)
        {
            string currentMethod = string.Empty;

            if (!ItemUtils.CanAutoCalcRatio(currentMethod))
            {
                return;
            }


            foreach (Tuple<string, ManufacturingComponentType, int> ratioToCalculate in ratiosToCalculate)
            {
                List<IManufacturingOrderRoutingOperationInputOutput> elementsWithProperties =
                    mor.RoutingOperationInputOutput
                    .Where(q => (q as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled()
                    && q.U_RtgCode == ratioToCalculate.Item1
                    && q.U_ItemType == ratioToCalculate.Item2
                    && q.U_BaseLine == ratioToCalculate.Item3)
                    .ToList();

                int count = elementsWithProperties.Count();

                // A tuple with no filled matching rows is skipped.
                if (count == 0)
                {
                    continue;
                }

                // The filter fixes item type and base line, so the first row stands for the whole
                // set when the full quantity is looked up.
                IManufacturingOrderRoutingOperationInputOutput element = elementsWithProperties.FirstOrDefault();

                if (element == null)
                {
                    continue;
                }

                int prec = ItemUtils.GetQuantity_Precision(currentMethod);

                decimal fullQuantity = (decimal)mor.GetFullQuantityOfMOComponent((element.U_ItemType).ToString(), element.U_BaseLine);
                // Both values are floored to the quantity precision so the shared rows never
                // exceed the totals. Example: 3 rows, precision 2, full quantity 10 give ratio
                // 0.33 and quantity 3.30.
                decimal ratio_New = ItemUtils.FloorValueToPrecision((decimal)(1d / count), prec);
                decimal quantity_New = ItemUtils.FloorValueToPrecision(fullQuantity * ratio_New, prec);

                // The running sums start at the totals and are reduced once per row; what is left
                // when the last row is reached is the rounding remainder.
                decimal ratioSum = 1M, qtySum = fullQuantity;
                int i = 0;

                foreach (IManufacturingOrderRoutingOperationInputOutput moro in elementsWithProperties.OrderBy(x => x.U_RtgOprCode))
                {
                    i++;
                    bool isLast = i == count;

                    ratioSum -= ratio_New;
                    // Continuing the example, the first two rows get 0.33, and the last gets 0.33
                    // plus the leftover 0.01, which is 0.34.
                    moro.U_Ratio = (double)(ratio_New + (isLast ? ratioSum : 0M));

                    qtySum -= quantity_New;
                    // Likewise the quantities come out as 3.30, 3.30 and 3.30 plus 0.10, which is
                    // 3.40, rounded to the precision, for a total of 10.
                    moro.U_Quantity = (double)(Math.Round(quantity_New + (isLast ? qtySum : 0M), prec));
                }
            }
        }
    }
}
