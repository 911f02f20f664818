/*
 * Sets up the batch-generation form. Item, quantity and warehouse details from Data and the parent
 * form go into user data sources. The additional-attributes matrix then gets its four fixed
 * columns bound, plus one edit column for each field from the "GetCommonUDFsOBTNandPRE2" query
 * whose alias and TypeID also match a "U_" field of the AdditionalBatchDetails document on
 * @DORBEFEN_OABT in CUFD. Data is stored in FormDataHolder under "Data" and the matched (UDF name,
 * FieldID) pairs under "UDFGenBatch", both keyed by the form's UniqueID.
 */
#region Using directives

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.Reconfiguration.Batch;
using CylaLia.ProcessForce.PFSerializer;
using CylaLia.ProcessForce.UI.Licences;
using Microsoft.CSharp.RuntimeBinder;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Forms.DataModels;
using System.Globalization;
using CylaLia.Core.DI;
using SystemInformation = CylaLia.Core.DI.SystemInformation;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.Core.UI;

#endregion Using directives


namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches
{
    /// <summary>
    /// Loads form type DORBEFEN_BatchGenSP; Data, ParentFormUID, ParentFormType and Whs must be set
    /// before InitializeForm runs.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/GenerateBatches/DORBEFEN_GeneratebatchesForm.xml", "DORBEFEN_BatchGenSP")]
    internal class GenerateBatchesForm : AbstractFormInitializer
    {
        public GenerateBatchesForm(Application app) : base(app)
        {
        }
        /// <summary>
        /// All setup runs inside a freeze. Any exception shows the init error in the status bar and
        /// is registered. The finally block still unfreezes and shows the form, so a failed load
        /// leaves a partly filled form visible.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The matrix is built before Data is stored, so an error while adding columns
                // skips storing Data and filling every data source below.
                InitializeMatrix(form);
                FormDataHolder.SetResource(form.UniqueID, "Data", Data);
                var UDS = form.DataSources.UserDataSources;

                UDS.Item("Counter").Value = "1";
                UDS.Item("ParentUID").Value = ParentFormUID;
                // InvariantCulture keeps "." as the decimal separator in any locale; for example,
                // a Quantity of 2.5 is written as "2.5", never "2,5".
                UDS.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);

                // For a Line parent the maximum equals the starting quantity, so Quantity 5 puts
                // "5" in both Qty and MaxQty; any other parent type gets the fixed -100.
                if (ParentFormType == SourceFormTypeEnum.Line)
                {
                    UDS.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    UDS.Item("MaxQty").ValueEx = "-100";
                }

                UDS.Item("ItemCode").Value = Data.ItemCode;
                UDS.Item("ItemName").Value = ItemUtils.GetItemName(string.Empty, Data.ItemCode);
                UDS.Item("Revision").Value = Data.Revision;
                UDS.Item("Class").Value = Data.Classification;
                UDS.Item("Whs").Value = Whs;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        /// <summary>
        /// Binds the four fixed columns of the "AdditAttr" matrix to the same-named columns of the
        /// "AdditAttr" data table, then adds the UDF columns and one row.
        /// </summary>
        private void InitializeMatrix(Form form)
        {
            DataTable dt = form.DataSources.DataTables.Item(DataSources.DataTables.AdditionalAttr);
            var additionalAttrMatrix = (form.Items.Item("AdditAttr").Specific as Matrix);

            additionalAttrMatrix.Columns.Item(AdditionalAttr.Columns.AdmDate).DataBind.Bind(DataSources.DataTables.AdditionalAttr, DataSources.DataTables.Columns.AdmDate);
            additionalAttrMatrix.Columns.Item(AdditionalAttr.Columns.MnfDate).DataBind.Bind(DataSources.DataTables.AdditionalAttr, DataSources.DataTables.Columns.MnfDate);
            additionalAttrMatrix.Columns.Item(AdditionalAttr.Columns.Location).DataBind.Bind(DataSources.DataTables.AdditionalAttr, DataSources.DataTables.Columns.Location);
            additionalAttrMatrix.Columns.Item(AdditionalAttr.Columns.Details).DataBind.Bind(DataSources.DataTables.AdditionalAttr, DataSources.DataTables.Columns.Details);

            InitializeUDF(dt, additionalAttrMatrix, form.UniqueID);
            // The row is added only after every column exists, so it also has cells for the UDF
            // columns; position -1 puts it at the end.
            additionalAttrMatrix.AddRow(1, -1);
        }

        /// <summary>
        /// Reads the common field list and narrows it to fields that also exist on the
        /// batch-details document. Each remaining field becomes a data table column and a bound
        /// matrix column.
        /// </summary>
        private static void InitializeUDF(DataTable dt, Matrix mtx, string FormUID)
        {
            List<Tuple<string, string, string, string, string>> UDFlist = CommonUDFsFromOBTNandPRE2();
            List<Tuple<string, string, string, string, string>> finalAddList = FilterForPfOABT(FormUID, UDFlist);

            FinalInitializeUDFs(dt, mtx, finalAddList);
        }

        /// <summary>
        /// Uses Item2 TypeID, Item3 FieldID, Item4 description and Item5 EditType; Item1, the
        /// alias, mattered only for matching. The FieldID serves as both the matrix column ID and
        /// the data table column name.
        /// </summary>
        private static void FinalInitializeUDFs(DataTable dt, Matrix mtx, List<Tuple<string, string, string, string, string>> finalAddList)
        {
            foreach (var item in finalAddList)
            {
                var dbNameConvert = item.Item2;
                var editType = item.Item5;
                var udfName = item.Item3;
                var udfTitle = item.Item4;
                var boUDFType = ConvertDbType(dbNameConvert, editType);

                // The bind below names this data table column, so it has to exist first. Every
                // column gets size 254 whatever its type.
                dt.Columns.Add(udfName, boUDFType, 254);
                mtx.Columns.Add(udfName, BoFormItemTypes.it_EDIT);
                mtx.Columns.Item(udfName).TitleObject.Caption = udfTitle;
                mtx.Columns.Item(udfName).DataBind.Bind(DataSources.DataTables.AdditionalAttr, udfName);
            }
        }

        private static List<Tuple<string, string, string, string, string>> FilterForPfOABT(string FormUID, List<Tuple<string, string, string, string, string>> UDFlst)
        {
            AdditionalBatchDetails ABD = (AdditionalBatchDetails)UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails);

            List<Tuple<string, string, string, string, string>> finalAddList = new List<Tuple<string, string, string, string, string>>();

            List<Tuple<string, string>> pfOABTUDFs = new List<Tuple<string, string>>();

            foreach (string UDFname in ABD.UDFItems.getUDFNames())
            {
                // UDF name starts with 'U_';
                string itemFormatted = null;

                // A name without the prefix leaves itemFormatted null and is skipped; "U_Grade"
                // becomes "Grade", the alias form used in CUFD and in Item1 of the common list.
                if (UDFname.Substring(0, 2) == "U_")
                    itemFormatted = UDFname.Substring(2);

                if (itemFormatted != null)
                {
                    // Reads the field type from CUFD; when the alias is not defined on @DORBEFEN_OABT
                    // this returns null and the name is skipped.
                    string type = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_OABT", itemFormatted });

                    if (type != null)
                    {
                        // Alias and type must both match. For example, alias "Lot" stored as "A"
                        // on @DORBEFEN_OABT does not match "Lot" stored as "N" in the common list.
                        var addedXMLUDF = UDFlst.FirstOrDefault(p => p.Item1 == itemFormatted && p.Item2 == type);
                        if (addedXMLUDF != null)
                        {
                            // Item3 is the FieldID that becomes the matrix column ID, so this pair
                            // ties each matrix column back to the document's full "U_" field name.
                            pfOABTUDFs.Add(Tuple.Create(UDFname, addedXMLUDF.Item3));
                            finalAddList.Add(addedXMLUDF);
                        }
                    }
                }
            }

            FormDataHolder.SetResource(FormUID, "UDFGenBatch", pfOABTUDFs);
            return finalAddList;
        }

        /// <summary>
        /// Runs the "GetCommonUDFsOBTNandPRE2" resource query and returns one tuple per row in the
        /// order (AliasID, TypeID, FieldID, Descr, EditType). The callers' Item positions depend on
        /// that order. The using block disposes the recordset after the loop.
        /// </summary>
        private static List<Tuple<string, string, string, string, string>> CommonUDFsFromOBTNandPRE2()
        {
            List<Tuple<string, string, string, string, string>> commUDFlist = new List<Tuple<string, string, string, string, string>>();

            using (CTRecordset recordset = QueryManager.CreateRecordset(string.Empty))
            {
                recordset.DoQuery(string.Format(PickAndPackResourceManager.GetResurce("GetCommonUDFsOBTNandPRE2")));
                recordset.MoveFirst();


                // An empty result has EoF true at once, so the list comes back empty and the
                // matrix keeps only its four fixed columns.
                while (!recordset.EoF)
                {
                    string AliasID = recordset.Fields.Item("AliasID").Value;
                    string FldDesc = recordset.Fields.Item("Descr").Value;
                    string UDFValue = (recordset.Fields.Item("FieldID").Value.ToString());
                    string TypeID = (recordset.Fields.Item("TypeID").Value);
                    string EditType = (recordset.Fields.Item("EditType").Value);
                    commUDFlist.Add(Tuple.Create(AliasID, TypeID, UDFValue, FldDesc, EditType));

                    recordset.MoveNext();
                }
            }


            return commUDFlist;
        }

        /// <summary>
        /// Maps a CUFD TypeID plus EditType to a data table field type; any unlisted TypeID, null
        /// included, falls to ft_Text. ("N","T") gives ft_AlphaNumeric, ("N","") gives ft_Integer,
        /// ("B","%") gives ft_Percent, and ("B","X") falls back to ft_Quantity.
        /// </summary>
        private static BoFieldsType ConvertDbType(string TypeID, string editType)
        {
            var boType = BoFieldsType.ft_Text;

            switch (TypeID)
            {
                case "D":
                    boType = BoFieldsType.ft_Date;
                    break;
                case "N":
                    if (editType == "T")
                        boType = BoFieldsType.ft_AlphaNumeric;
                    else
                        boType = BoFieldsType.ft_Integer;
                    break;
                case "A":
                    boType = BoFieldsType.ft_AlphaNumeric;
                    break;
                case "M":
                    boType = BoFieldsType.ft_Text;
                    break;
                case "B":
                    switch (editType)
                    {
                        case "Q":
                            boType = BoFieldsType.ft_Quantity;
                            break;
                        case "%":
                            boType = BoFieldsType.ft_Percent;
                            break;
                        case "P":
                            boType = BoFieldsType.ft_Price;
                            break;
                        case "S":
                            boType = BoFieldsType.ft_Sum;
                            break;
                        default:
                            boType = BoFieldsType.ft_Quantity;
                            break;
                    }
                    break;

                default:
                    break;
            }

            return boType;
        }

        /// <summary>
        /// IDs of the four fixed matrix columns; they are fetched with Columns.Item, not added, so
        /// the loaded layout must already contain them.
        /// </summary>
        internal class AdditionalAttr
        {
            internal class Columns
            {
                public const string AdmDate = "AdmDate";
                public const string MnfDate = "MnfDate";
                public const string Location = "Location";
                public const string Details = "Details";
            }
        }

        /// <summary>
        /// Each column name here equals the matching matrix column ID above, so each fixed column
        /// binds to the data table column of the same name.
        /// </summary>
        internal class DataSources
        {
            internal class DataTables
            {
                public const string AdditionalAttr = "AdditAttr";

                internal class Columns
                {
                    public const string AdmDate = "AdmDate";
                    public const string MnfDate = "MnfDate";
                    public const string Location = "Location";
                    public const string Details = "Details";
                }
            }
        }

        /// <summary>
        /// Variant for seven-part tuples whose Item6 holds (value, description) pairs. An empty
        /// Item6 gives an edit column like the five-part version; otherwise the column becomes a
        /// combo box filled with those pairs. It binds to the literal "AdditAttr", the same name as
        /// DataSources.DataTables.AdditionalAttr.
        /// </summary>
        private static void FinalInitializeUDFs(DataTable dt, Matrix mtx,
                List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>> finalAddList)
        {
            foreach (var item in finalAddList)
            {
                string typeId = item.Item2;
                string editType = item.Item5;
                string fieldId = item.Item3;
                string description = item.Item4;
                List<Tuple<string, string>> validValues = item.Item6;
                var dflt = item.Item7;
                BoFieldsType columnType = ConvertDbType(typeId, editType);
                dt.Columns.Add(fieldId, columnType, 254);
                if (validValues.Count == 0)
                {
                    mtx.Columns.Add(fieldId, BoFormItemTypes.it_EDIT);
                    mtx.Columns.Item(fieldId).TitleObject.Caption = description;
                    mtx.Columns.Item(fieldId).DataBind.Bind("AdditAttr", fieldId);
                }
                else
                {
                    mtx.Columns.Add(fieldId, BoFormItemTypes.it_COMBO_BOX);
                    mtx.Columns.Item(fieldId).TitleObject.Caption = description;
                    mtx.Columns.Item(fieldId).DataBind.Bind("AdditAttr", fieldId);
                    foreach (var value in validValues)
                    {
                        // Item1 is the stored value and Item2 the description the user sees.
                        mtx.Columns.Item(fieldId).ValidValues.Add(value.Item1, value.Item2);
                    }
                }

            }
        }

        // Keeps only the common fields whose alias, after dropping "U_", is also a field of
        // @DORBEFEN_OABT with the same TypeID in CUFD. For example, U_Color is kept only if the
        // common list has alias Color with the same type.
        private static List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>> FilterForPfOABT(string FormUID, List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>> UDFlst)
        {
            // Follows the same steps as the five-part filter. The list named validValues holds
            // (full UDF name, FieldID) pairs and is what gets stored under "UDFGenBatch".
            AdditionalBatchDetails additionalBatchDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.AdditionalBatchDetails);
            var uniqueUDF = new List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>>();
            var validValues = new List<Tuple<string, string>>();
            foreach (var item in additionalBatchDetails.UDFItems.getUDFNames())
            {
                string itemFormatted = null;

                if (item.Substring(0, 2) == "U_")
                    itemFormatted = item.Substring(2);

                if (itemFormatted != null)
                {
                    var type = "";
                    type = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_OABT", itemFormatted });

                    if (type != null)
                    {
                        // Matching needs both alias and type, so a same-named field with a
                        // different type in @DORBEFEN_OABT gets no column.
                        var t = (UDFlst.FirstOrDefault(p => p.Item1 == itemFormatted && p.Item2 == type));

                        if (t != null)
                        {
                            validValues.Add(Tuple.Create(item, t.Item3));
                            uniqueUDF.Add(t);
                        }
                    }


                }
            }
            FormDataHolder.SetResource(FormUID, "UDFGenBatch", validValues);
            return uniqueUDF;
        }
    }
}
