/*
 * Builds the batch-generation form for SAP Business One: it fills the form's user data sources
 * from the batch data it was given and sets up the AdditAttr matrix. That matrix gets four fixed
 * columns, plus one column for each user field that the query resource GetCommonUDFsOBTNandPRE2
 * returns and that also exists on @DORBEFEN_OABT with the same type. Field metadata goes from the
 * recordset into 7-item tuples, is filtered, and then becomes data-table columns and matrix
 * columns. The form data holder keeps "Data" and "UDFGenBatch" under the form's UniqueID so later
 * code can find them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Catalogs;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.UI.Editors;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches
{
    [Core.UI.Attributes.LoadForm("DORBEFEN_GenBtch", "UI/Forms/Custom/GenerateBatches/DORBEFEN_GeneratebatchesForm.xml", new string[] { "DORBEFEN_BatchGenSP" }, RequiredLicenceType.GenerateBatchesFromRelease, RequiredLicenceType.NONE)]
    internal partial class GenerateBatchesForm : Core.UI.Forms.AbstractFormInitializer
    {
        public GenerateBatchesForm(Application app) : base(app)
        {
        }

        // Freezes the form while it fills it, so every change is applied before it is drawn. The
        // finally block then thaws the form and shows it even when setup fails.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The matrix is built first, so its dynamic columns exist before any values are
                // set on the form.
                InitializeMatrix(form);

                // Stores the batch data under this form's UniqueID with key "Data", so other
                // handlers can read it back later.
                FormDataHolder.SetResource(form.UniqueID, "Data", Data);
                UserDataSources uds = form.DataSources.UserDataSources;
                uds.Item("Counter").Value = "1";
                uds.Item("ParentUID").Value = ParentFormUID;
                // ValueEx with the invariant culture always writes '.' as the decimal separator,
                // whatever the locale; for example, 12.5 becomes "12.5".
                uds.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
                // Only the client's batch numbers screen as parent caps MaxQty at the batch quantity.
                // Every other parent type gets the fixed value -100.
                // A judgement: the openers set a ParentType (as for the serial generator; the .2 copy caps a document line's), not the release document named here before.
                if (ParentFormType == ParentType.SAP)
                {
                    uds.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    uds.Item("MaxQty").ValueEx = "-100";
                }
                uds.Item("ItemCode").Value = Data.ItemCode;
                uds.Item("ItemName").Value = CylaLia.Core.DI.Tools.ItemUtils.GetItemName("", Data.ItemCode);
                uds.Item("Revision").Value = Data.Revision;
                uds.Item("Class").Value = Data.Classification;
                uds.Item("Whs").Value = Whs;
            }
            catch (Exception e)
            {
                // Any failure is shown on the status bar and then registered. The form is still
                // thawed and made visible, possibly with only some fields filled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }


        private void InitializeMatrix(Form form)
        {
            // The data table and the matrix item share the name AdditAttr, and every DataBind
            // below refers to the table by that name.
            DataTable dt = form.DataSources.DataTables.Item("AdditAttr");
            Matrix oMatrix = (Matrix)form.Items.Item("AdditAttr").Specific;
            // Each bound name must be a column of the AdditAttr table, or the bind cannot find its
            // source.
            oMatrix.Columns.Item("AdmDate").DataBind.Bind("AdditAttr", "AdmDate");
            oMatrix.Columns.Item("MnfDate").DataBind.Bind("AdditAttr", "MnfDate");
            oMatrix.Columns.Item("Location").DataBind.Bind("AdditAttr", "Location");
            oMatrix.Columns.Item("Details").DataBind.Bind("AdditAttr", "Details");
            var formID = form.UniqueID;
            // The UDF columns are added after the four fixed binds, so they come after the fixed
            // columns in the matrix.
            InitializeUDF(dt, oMatrix, formID);
            // Adds one empty row at the end, so the user starts with a single line to fill.
            oMatrix.AddRow(1, -1);
        }

        private static void InitializeUDF(DataTable dt, Matrix mtx, string FormUID)
        {

            // Two steps: load every common field with its valid values, then keep only those that
            // also match a field on @DORBEFEN_OABT.
            var commonUDFsFromOBTNandPRE = CommonUDFsFromOBTNandPRE2();
            var udf = FilterForPfOABT(FormUID, commonUDFsFromOBTNandPRE);

            FinalInitializeUDFs(dt, mtx, udf);
        }

        private static void FinalInitializeUDFs(DataTable dt, Matrix mtx,
                List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>> finalAddList)
        {
            // The tuple is read as alias, TypeID, FieldID, description, EditType, valid values and
            // default. The FieldID becomes both the table column name and the matrix column ID.
            foreach (var item in finalAddList)
            {
                string typeId = item.Item2;
                string editType = item.Item5;
                string fieldId = item.Item3;
                string description = item.Item4;
                List<Tuple<string, string>> validValues = item.Item6;
                var dflt = item.Item7;
                // TypeID and EditType pick the data type; for example, "B" with "%" gives
                // ft_Percent.
                BoFieldsType columnType = ConvertDbType(typeId, editType);
                // The table column is added before the matrix column is bound to it, because the
                // bind needs that column to exist. Every column gets a size of 254.
                dt.Columns.Add(fieldId, columnType, 254);
                // A field with no valid values becomes a free-text edit column. A field with valid
                // values becomes a combo box holding each value and its description.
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
            // Creates an empty AdditionalBatchDetails document, used only to list the user fields
            // it carries.
            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails additionalBatchDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.AdditionalBatchDetails);
            var uniqueUDF = new List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>>();
            var validValues = new List<Tuple<string, string>>();
            foreach (var item in additionalBatchDetails.UDFItems.getUDFNames())
            {
                string itemFormatted = null;

                // Only names that begin with "U_" are checked; itemFormatted stays null for any
                // other name, so those are skipped.
                if (item.Substring(0, 2) == "U_")
                    itemFormatted = item.Substring(2);

                if (itemFormatted != null)
                {
                    var type = "";
                    // Reads TypeID from CUFD for the stripped alias on @DORBEFEN_OABT; a null
                    // result means no such field exists there.
                    type = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_OABT", itemFormatted });

                    if (type != null)
                    {
                        // Matching needs both alias and type, so a same-named field with a
                        // different type in @DORBEFEN_OABT gets no column.
                        var t = (UDFlst.FirstOrDefault(p => p.Item1 == itemFormatted && p.Item2 == type));

                        if (t != null)
                        {
                            // Pairs the full name, for example "U_Color", with the FieldID that
                            // was used as the matrix column ID, so values can be mapped back
                            // later.
                            validValues.Add(Tuple.Create(item, t.Item3));
                            uniqueUDF.Add(t);
                        }
                    }


                }
            }
            // Saved under this form's UniqueID with key "UDFGenBatch"; the returned list feeds
            // FinalInitializeUDFs.
            FormDataHolder.SetResource(FormUID, "UDFGenBatch", validValues);
            return uniqueUDF;
        }

        private static List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>> CommonUDFsFromOBTNandPRE2()
        {
            var lst = new List<Tuple<string, string, string, string, string, List<Tuple<string, string>>, string>>();
            // Each result row carries one field plus at most one valid value, so a field that has
            // several valid values arrives as several rows sharing one AliasID.
            using (var rs = QueryManager.CreateRecordset())
            {
                rs.DoQuery(string.Format(PickAndPackResourceManager.GetResurce("GetCommonUDFsOBTNandPRE2")));
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    string udfName = rs.Fields.Item("AliasID").Value;
                    string valueVAl = rs.Fields.Item("ValidValue").Value;
                    string editDesc = rs.Fields.Item("ValidValueDesc").Value;

                    // A repeated alias only adds its value and description to the tuple that
                    // already exists, so each field is listed once however many rows it has.
                    if (lst.Any(x => x.Item1 == udfName))
                    {
                        lst.Where(x => x.Item1 == udfName).First().Item6.Add(new Tuple<string, string>(valueVAl, editDesc));
                    }
                    else
                    {

                        // Only the first row for an alias supplies Descr, FieldID, TypeID,
                        // EditType and Dflt.
                        string descr = rs.Fields.Item("Descr").Value;
                        string FieldId = rs.Fields.Item("FieldID").Value.ToString();
                        string TypeId = rs.Fields.Item("TypeID").Value;
                        string EditType = rs.Fields.Item("EditType").Value;
                        string Dlft = rs.Fields.Item("Dflt").Value;

                        List<Tuple<string, string>> tuple = new List<Tuple<string, string>>();
                        // An empty ValidValue on the first row leaves the list empty, and that
                        // field later becomes an edit column.
                        if (!string.IsNullOrEmpty(valueVAl))
                        {
                            tuple.Add(new Tuple<string, string>(valueVAl, editDesc));
                        }
                        lst.Add(Tuple.Create(udfName, TypeId, FieldId, descr, EditType, tuple, Dlft));
                    }
                    rs.MoveNext();
                }
            }
            return lst;
        }

        private static BoFieldsType ConvertDbType(string TypeID, string editType)
        {
            // Starts as ft_Text, which is also the result for any TypeID not matched below.
            BoFieldsType columnType = BoFieldsType.ft_Text;

            switch (TypeID)
            {
                case "D":
                    columnType = BoFieldsType.ft_Date;
                    break;

                case "N":
                    // "N" gives ft_Integer unless EditType is "T", in which case it gives
                    // ft_AlphaNumeric.
                    if (editType == "T")
                    {
                        columnType = BoFieldsType.ft_AlphaNumeric;
                        break;
                    }
                    columnType = BoFieldsType.ft_Integer;
                    break;

                case "A":
                    columnType = BoFieldsType.ft_AlphaNumeric;
                    break;

                case "M":
                    columnType = BoFieldsType.ft_Text;
                    break;

                case "B":
                    switch (editType)
                    {
                        case "Q":
                            columnType = BoFieldsType.ft_Quantity;
                            break;

                        case "%":
                            columnType = BoFieldsType.ft_Percent;
                            break;

                        case "P":
                            columnType = BoFieldsType.ft_Price;
                            break;

                        case "S":
                            columnType = BoFieldsType.ft_Sum;
                            break;

                        default:
                            // A "B" field with any EditType other than Q, %, P or S falls back to
                            // ft_Quantity.
                            columnType = BoFieldsType.ft_Quantity;
                            break;
                    }
                    break;

                default:
                    break;
            }

            return columnType;
        }

        // Empty nested classes that only group names under AdditionalAttr and DataSources inside
        // this form class.
        internal class AdditionalAttr
        {
            internal class Columns
            {
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Columns
                {
                }
            }
        }
    }
}
