/*
 * Fills the resource combo box with the resources of the selected routing operation, toggles which
 * property-grid columns can be edited, and handles after-click events on the manufacturing order
 * form. To fill the combo box, GetResourceNames(Form) loads a manufacturing order bean from the
 * form and gets resource names from GetResourceNames(IManufacturingOrder), which runs a single
 * query. OnClickAfter sends each click to one branch by item UID. These branches cover status
 * values, the operation status combo box, the revision selector for the header item and the
 * substitute flag of an Items row.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormEventHandler;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Letters;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Classes;
using CylaLia.ProcessForce.UI.Forms.Custom.Assets.Checks.ChangeDepartments;
using CylaLia.ProcessForce.UI.Enum;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderStatus;
using CylaLia.ProcessForce.UI.Forms.Custom.QuickMOR;
using CylaLia.ProcessForce.UI.Service;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Linq;
using BoFormMode = CylaLia.Core.UI.Events.BoFormMode;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.Helpers;
using System.Collections.Generic;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.GenericModels;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SBOFormEventHandler;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Globals.SystemCodes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.AdditionalCFL;
using CylaLia.Core.UI.Forms.ChooseFromList;
using SAPbouiCOM.FormEventHandling;
using CylaLia.ProcessForce.API.DTOs;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Rebuilds the "rscRPCbx" choices so they show only the resources of the operation whose
        /// code is held in "OprRsPrpDS". Each choice has the routing operation resource code as its
        /// value and "resource code - resource name" as its caption. The form stays frozen the
        /// whole time, and the finally block unfreezes it even when a step throws.
        /// </summary>
        private void GetResourceNames(Form frm)
        {
            try
            {
                frm.Freeze(true);

                ComboBox rscRPCbx = frm.Items.Item("rscRPCbx").Specific as ComboBox;

                // Removing the item at index 0 until the count reaches zero empties the list,
                // however many entries it held.
                while (rscRPCbx.ValidValues.Count != 0)
                {
                    ((IValidValues)rscRPCbx.ValidValues).Remove((object)0, BoSearchKey.psk_Index);
                }
                rscRPCbx.ValidValues.Add("-1", "");

                UserDataSource OprRsPrpDS = frm.DataSources.UserDataSources.Item("OprRsPrpDS");

                UserDataSource RscRsPrpDS = frm.DataSources.UserDataSources.Item("RscRsPrpDS");

                // This reads the same "rscRPCbx" item again, so both variables refer to one combo
                // box.
                ComboBox rscRPCbxOld = frm.Items.Item("rscRPCbx").Specific as ComboBox;
                string newValue = "";


                IManufacturingOrder mor = null;

                UITools.ClearComboBox(rscRPCbxOld, "0", "");
                // The resource selection is reset before the list is rebuilt, so a resource from a
                // previously selected operation cannot stay selected.
                RscRsPrpDS.Value = "0"; //reset the resource value
                newValue = OprRsPrpDS.Value.Trim();

                // The bean is filled from the current form state and not from the database, so
                // lines the user has not yet saved are also listed.
                mor = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(frm);
             
                // All names are fetched in one query before the loop, so the loop does no per-line
                // lookups.
                var rscDict = GetResourceNames(mor);

                for (int i = 0; i < mor.RoutingOperationResources.Count; i++)
                {
                    mor.RoutingOperationResources.SetCurrentLine(i);

                    // Lines without a resource code are skipped. They are also left out of the
                    // dictionary, so the indexer lookup below is never reached for them.
                    if (!string.IsNullOrEmpty(mor.RoutingOperationResources.U_RscCode))
                    {
                        // The operation code is compared as a string with the trimmed data source
                        // value. For example, if OprRsPrpDS holds "20 ", only lines whose
                        // U_RtgOprCode is "20" are added.
                        if (mor.RoutingOperationResources.U_RtgOprCode.ToString() == newValue)
                        {
                            // The dictionary indexer needs every resource code used here to have
                            // come back from the query; a code with no row in "@DORBEFEN_ORSC"
                            // raises KeyNotFoundException.
                            rscRPCbxOld.ValidValues.Add(mor.RoutingOperationResources.U_RtgOprRscCode.ToString(),
                                mor.RoutingOperationResources.U_RscCode + " - " +
                                rscDict[mor.RoutingOperationResources.U_RscCode]);
                        }
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        private Dictionary<string, string> GetResourceNames(IManufacturingOrder mor)
        {
            Dictionary<string,string> rscDict = new Dictionary<string, string>();

            if(mor.RoutingOperationResources.Any(p=>!string.IsNullOrEmpty(p.U_RscCode)))
            {
                QueryManager qm = new QueryManager();

                qm.SimpleTableName = "@DORBEFEN_ORSC";
                qm.SetSimpleResultFields("U_RscCode", "U_RscName");
                qm.SetSimpleWhereFields("U_RscCode");

                // The WHERE clause is an IN list built from the non-empty resource codes. A code
                // that appears on several lines is passed more than once, but an IN list matches
                // it only once.
                using (var rs = qm.ExecuteSimpleParameters(String.Empty, QueryManager.GenerateSqlInStatment(mor.RoutingOperationResources.Where(p => !string.IsNullOrEmpty(p.U_RscCode)).Select(p => p.U_RscCode))))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        // The columns are read by position, so their order must follow the
                        // SetSimpleResultFields order: code first, then name.
                        var code = rs.Fields.Item(0).Value;
                        var name = rs.Fields.Item(1).Value;

                        // Dictionary.Add throws if the same code comes back in two rows, so each
                        // code must be unique in the result.
                        rscDict.Add(code, name);

                        // MoveNext advances the recordset cursor. Without it every pass would read
                        // the first row again.
                        rs.MoveNext();
                    }
                }

                return rscDict;
            }
            else
            {
                return rscDict;
            }
        }

        /// <summary>
        /// The three helpers below each pass an empty string as the first argument to the matching
        /// ItemUtils.Technology lookup and return its result unchanged.
        /// </summary>
        private string GetOperationPropertyName(string prp)
        {
            return ItemUtils.Technology.GetOperationPropertyName(String.Empty, prp);
        }

        private string GetResourcePropertyName(string prp)
        {
            return ItemUtils.Technology.GetResourcePropertyName(String.Empty, prp);
        }

        private string GetWordCodeNames(string prp)
        {
            return ItemUtils.Technology.GetWordName(String.Empty, prp);
        }
        private string GetDBDataSourceUID(string itemUID)
        {
            if (itemUID.Equals("Items"))
                return "@DORBEFEN_MOR3";
            if (itemUID.Equals("CoProducts"))
                return "@DORBEFEN_MOR1";
            if (itemUID.Equals("Scraps"))
                return "@DORBEFEN_MOR4";
            return string.Empty;
        }

        /// <summary>
        /// Reads the selected value of the combo box cell that was clicked, using the column and
        /// row carried by the item event on the matrix named by ItemUID.
        /// </summary>
        private string GetComboBoxValue(PItemEvent itemEvent)
        {
            Matrix prp = GetItem(itemEvent.CurrentForm, itemEvent.ItemUID).Specific as Matrix;
            return ((ComboBox)GetMatrixCell(prp, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
        }

        /// <summary>
        /// Makes the listed property columns editable on every row of "OperPrpGrd"; all other
        /// columns are left as they are.
        /// </summary>
        private void EnableOperationPropertiesGrid(Form frm)
        {
            Grid prp = frm.Items.Item("OperPrpGrd").Specific as Grid;

            var cols = new List<int>();

            var editableCoulmns = new string[]
            {
                    "U_PrpCode",
                    "PrpName",
                    "U_PrpConType",
                    "U_PrpConValue",
                    "U_PrpConValueTo",
                    "U_UnitOfMeasure",
            };

            for (int i = 0; i < prp.Columns.Count; i++)
            {
                // A column is matched by UniqueID, not by position. For example, if U_PrpCode is
                // at index 2, position 3 is stored.
                if (editableCoulmns.Contains(prp.Columns.Item(i).UniqueID))
                {
                    cols.Add(i + 1); //sap grid cols starts from 1
                }
            }


            // Rows are counted from 1 to Rows.Count inclusive, so that SetCellEditable gets
            // 1-based row and column positions.
            for (int i = 1; i < prp.Rows.Count + 1; i++)
            {
                foreach (var col in cols)
                {
                    prp.CommonSetting.SetCellEditable(i, col, true);
                }
            }
        }

        /// <summary>
        /// Does the same as EnableOperationPropertiesGrid on "OperPrpGrd", but locks the listed
        /// columns instead of unlocking them.
        /// </summary>
        private void DisableOperationPropertiesGrid(Form frm)
        {
            Grid prp = frm.Items.Item("OperPrpGrd").Specific as Grid;

            var cols = new List<int>();

            var editableCoulmns = new string[]
            {
                    "U_PrpCode",
                    "PrpName",
                    "U_PrpConType",
                    "U_PrpConValue",
                    "U_PrpConValueTo",
                    "U_UnitOfMeasure",
            };

            for (int i = 0; i < prp.Columns.Count; i++)
            {
                if (editableCoulmns.Contains(prp.Columns.Item(i).UniqueID))
                {
                    cols.Add(i + 1); //sap grid cols starts from 1
                }
            }


            for (int i = 1; i < prp.Rows.Count + 1; i++)
            {
                foreach (var col in cols)
                {
                    prp.CommonSetting.SetCellEditable(i, col, false);
                }
            }
        }

        /// <summary>
        /// Does the same as EnableOperationPropertiesGrid, but on the resource property grid
        /// "ResPrpGrd".
        /// </summary>
        private void EnableResourcePropertiesGrid(Form frm)
        {
            Grid prp = frm.Items.Item("ResPrpGrd").Specific as Grid;

            var cols = new List<int>();

            var editableCoulmns = new string[]
            {
                    "U_PrpCode",
                    "PrpName",
                    "U_PrpConType",
                    "U_PrpConValue",
                    "U_PrpConValueTo",
                    "U_UnitOfMeasure",
            };

            for (int i = 0; i < prp.Columns.Count; i++)
            {
                if (editableCoulmns.Contains(prp.Columns.Item(i).UniqueID))
                {
                    cols.Add(i + 1); //sap grid cols starts from 1
                }
            }


            for (int i = 1; i < prp.Rows.Count + 1; i++)
            {
                foreach (var col in cols)
                {
                    prp.CommonSetting.SetCellEditable(i, col, true);
                }
            }
        }

        /// <summary>
        /// The locking counterpart of EnableResourcePropertiesGrid, over the same columns of
        /// "ResPrpGrd".
        /// </summary>
        private void DisableResourcePropertiesGrid(Form frm)
        {
            Grid prp = frm.Items.Item("ResPrpGrd").Specific as Grid;

            var cols = new List<int>();

            var editableCoulmns = new string[]
            {
                    "U_PrpCode",
                    "PrpName",
                    "U_PrpConType",
                    "U_PrpConValue",
                    "U_PrpConValueTo",
                    "U_UnitOfMeasure",
            };

            for (int i = 0; i < prp.Columns.Count; i++)
            {
                if (editableCoulmns.Contains(prp.Columns.Item(i).UniqueID))
                {
                    cols.Add(i + 1); //sap grid cols starts from 1
                }
            }

            for (int i = 1; i < prp.Rows.Count + 1; i++)
            {
                foreach (var col in cols)
                {
                    prp.CommonSetting.SetCellEditable(i, col, false);
                }
            }
        }

        private bool CheckInventory(string value, string indexValue)
        {
            return true;
        }

        /// <summary>
        /// Each click first goes through SwitchPanel, and then through the branch that matches the
        /// clicked item UID.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);

                Form frm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "9")
                {
                    UpfillStatusValues(frm);
                }

                if (itemEvent.ItemUID == "1")
                {
                    // Clicking item "1" sets updateClickAfterParentCflGuard back to false, so
                    // state shared with other handlers of this class starts again from that flag.
                    this.updateClickAfterParentCflGuard = false;
                }


                // Before the status combo box opens on a row of the Operation matrix, its list is
                // rebuilt with four codes and translated captions, so the captions follow the
                // current language.
                if (itemEvent.ItemUID == "Operation" && itemEvent.ColUID == "U_Status")
                {
                    ComboBox stsCbx = (frm.Items.Item("Operation").Specific as Matrix).GetCellSpecific("U_Status", itemEvent.Row);

                    ClearComboBox(stsCbx);

                    stsCbx.ValidValues.Add("NS", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    stsCbx.ValidValues.Add("ST", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    stsCbx.ValidValues.Add("HO", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    stsCbx.ValidValues.Add("FI", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));

                    
                    frm.Freeze(false);


                    // The return ends handling here, so a status cell click never reaches the "59"
                    // or Items branches below.
                    return;
                }

                // Item "59" opens a single-selection data selector listing the revisions of the
                // order's header item.
                if (itemEvent.ItemUID.Equals("59"))
                {
                    var parentForm = itemEvent.CurrentForm;
                    // Only the "header" part of the form is loaded into the bean, because just the
                    // item code is needed.
                    var morDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (morDocument as UIUDOBean).LoadFromForm(parentForm, "header");
                    string itemCode = morDocument.U_ItemCode;
                    // If no item code has been entered, the selector is not opened.
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        return;
                    }
                    string chooseFormTitle = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_CFL_Title");

                    string ColCaptionCode = Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorCodeColumn");

                    string ColCaptionDescription = Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorDescriptionColumn");

                    string ColCaptionStatus = Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorStatusColumn");

                    string ColCaptionValidFrom = Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidFromColumn");

                    string ColCaptionValidTo = Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidToColumn");

                    // These settings are written to the static DataSelectorForm before the form is
                    // dispatched, so they must be set before the LoadForm call.
                    DataSelectorForm.FormUid = parentForm.UniqueID;
                    DataSelectorForm.Title = chooseFormTitle;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.MultipleSelection = false;


                    string itemDetailCode = ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, itemCode);
                    string RevisionStatusACT = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT");
                    string RevisionStatusBPO = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO");
                    string RevisionStatusENG = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG");
                    string RevisionStatusOBS = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS");

                    // The query text comes from itemActiveRevisionsQuery. Its parameters are the
                    // item detail code and the four translated revision status labels.
                    QueryManager qm = new QueryManager() { CommandText = this.itemActiveRevisionsQuery };
                    qm.AddParameter("Code", itemDetailCode);
                    qm.AddParameter("ACT", RevisionStatusACT);
                    qm.AddParameter("BPO", RevisionStatusBPO);
                    qm.AddParameter("ENG", RevisionStatusENG);
                    qm.AddParameter("OBS", RevisionStatusOBS);
                    // GetPreparedSQL puts the parameter values into the SQL text, and that text is
                    // assigned as the selector's data table.
                    DataSelectorForm.DataTable = qm.GetPreparedSQL();
                    // Nine captions are passed in this order: code, description, status, valid
                    // from and valid to, then remarks and three default captions.
                    DataSelectorForm.GridCaptions = new string[]
                    {
                        ColCaptionCode,
                        ColCaptionDescription,
                        ColCaptionStatus,
                        ColCaptionValidFrom,
                        ColCaptionValidTo,
                        Translation.GetTranslatedMessage("DORBEFEN_Remarks"), 
                        Translation.GetTranslatedMessage("DORBEFEN_default"),
                        Translation.GetTranslatedMessage("DORBEFEN_Costingefault"),
                        Translation.GetTranslatedMessage("DORBEFEN_MRPDefault")};
                    FormDispatcher.Dispatch(FormType.DataSelector.ToString()).LoadForm(null);
                    return;
                }
                // The Row >= 1 check skips clicks on the column title, because matrix data rows
                // are numbered from 1.
                if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        // The whole form is loaded into a bean so the line can be changed through
                        // the document model and then written back.
                        IManufacturingOrder UDOForm = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (UDOForm as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        UDOForm.Items.SetCurrentLine(itemEvent.Row - 1);
                        // When the substitute flag is YES, it is set to NO and then back to YES.
                        // The flag ends unchanged but is assigned twice before LoadToForm writes
                        // the bean back to the form. A flag already at NO is written back
                        // untouched.
                        if (UDOForm.Items.U_SubRecepitItem == YesNoType.YES)
                        {
                            UDOForm.Items.U_SubRecepitItem = YesNoType.NO;
                            UDOForm.Items.U_SubRecepitItem = YesNoType.YES;
                        }
                        (UDOForm as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        // The form is unfrozen in finally so that a failure while loading or
                        // writing the bean does not leave it frozen.
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
