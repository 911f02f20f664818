/*
 * Holds the shared display settings and the per-form instance registry for a costed bill of
 * materials window built on the SAP Business One UI API. A static constructor runs once per
 * process: it first fills the column-title translations and then reads price and quantity
 * precision and separators from the company settings, with a user-specific override. Each instance
 * keeps the token, code and cost category it was built with and creates a data manager from them.
 * The item and revision codes are read through that data manager. Instances are looked up and
 * removed by form id through a static dictionary that every caller shares.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Scheduling.PlannedBOM;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.GUI;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Globalization;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Costing.New;
using System.Windows.Forms;
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {        
        #region static variables

        /// <summary>
        /// Fallback formatting values, used if the company query returns no rows or fails before
        /// they are replaced.
        /// </summary>
        static int PriceDecimalPlaces = 2;
        static int QuantityDecimalPlaces = 2;
        static string DecimalSeparator = ".";
        static string ThousandSeparator = ",";
        static string PriceDecimalFormat = "{0:0.00}";
        static string QuantityDecimalFormat = "{0:0.00}";

       /// <summary>
       /// Set only when the company query returns a row and every earlier step in that method
       /// succeeds; otherwise these stay null.
       /// </summary>
       static private NumberFormatInfo PriceNumberFormat;
       static private NumberFormatInfo QuantityNumberFormat;

        /// <summary>
        /// Translated once, when the type is first used, so a language change later in the session
        /// does not reach these names.
        /// </summary>
        static string QueueTimeName = Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_QueueTimeName");
        static string RunTimeName = Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_RunTimeName");
        static string SetupTimeName = Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_SetupTimeName");
        static string StockTimeName = Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_StockTimeName");

        /// <summary>
        /// Registry of managers keyed by form id, shared by all callers; nothing here adds to it,
        /// and a form id maps to at most one manager.
        /// </summary>
        static Dictionary<string, CostedBillOfMaterialsGuiManager> Instances = new Dictionary<string, CostedBillOfMaterialsGuiManager>(1);

        /// <summary>
        /// Maps column keys "2" to "42" to translated text; filled once by the static constructor.
        /// </summary>
        static Dictionary<string, string> ColumnTranslations = new Dictionary<string, string>(1);
        #endregion

        /// <summary>
        /// Leading text for expanded, collapsed and non-expandable rows; these prefixes are 2, 2
        /// and 3 characters long.
        /// </summary>
        string ExpandedRowPrefix = "- ";
        string CollapsedRowPrefix = "+" + (char)8201;                  //+ , (char) 8201
        string NotExpandableRowPrefix = (char)8205 + "" + (char)8201 + "" + (char)8201;             //(char) 8205, (char) 8201, (char)8201

        string Token = "";
        string Code = "";
        string CostCategoryCode = "";
        string FormId = "";
        public SAPbouiCOM.Form Form;
        public CostedBillOfMaterialsDataManager DataManager;
        public string InitializedFormId { get; private set; }
        /// <summary>
        /// Translations are loaded before the precision query runs, so they stay available even if
        /// that query throws.
        /// </summary>
        static CostedBillOfMaterialsGuiManager()
        {
            InitializeColumnTranslations();
            InitializeDecimalPlaces();
        }
        /// <summary>
        /// The data manager is built from the same three values stored here, so later changes to
        /// these fields do not reach it.
        /// </summary>
        public CostedBillOfMaterialsGuiManager(string token, string code, string costCategoryCode)
        {
            this.Token = token;
            this.Code = code;
            this.CostCategoryCode = costCategoryCode;
            this.InitializedFormId = "";
            this.UseRealRawMaterialCosts = false;
            this.DataManager = new CostedBillOfMaterialsDataManager(Token, Code, CostCategoryCode);
        }
        /// <summary>
        /// Reads the item code from the data manager's current data on every call rather than
        /// keeping its own copy.
        /// </summary>
        public string ItemCode
        {
            get
            {
                return DataManager.Data.ItemCode;
            }
        }
        public string RevisionCode
        {
            get
            {
                return DataManager.Data.RevisionCode;
            }
        }
        public bool UseRealRawMaterialCosts { get; set; }
        public IItemCostingEntry CostingData { get; internal set; }
        /// <summary>
        /// Reads the decimal places and separators from the company settings table, lets a per-user
        /// precision query replace the separators, and then builds the format strings and
        /// NumberFormatInfo objects. The empty catch swallows any error, so a failure part way
        /// through keeps whatever values were assigned before it.
        /// </summary>
        private static void InitializeDecimalPlaces()
        {

            try
            {

                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OADM";
                qm.SetSimpleResultFields(new string[] { "PriceDec", "QtyDec", "DecSep", "ThousSep" });

                using (CTRecordset resultRecordset = qm.ExecuteSimpleParameters(""))
                {
                    // With no company row the method returns early, so the defaults stay in place
                    // and the NumberFormatInfo fields are never built.
                    if (resultRecordset.RecordCount == 0)
                    {
                        return;
                    }

                    PriceDecimalPlaces = resultRecordset.Fields.Item("PriceDec").Value;
                    QuantityDecimalPlaces = resultRecordset.Fields.Item("QtyDec").Value;

                    // The connection's company object supplies the user signature that is inserted
                    // into the per-user precision query below.
                    var company = CylaLia.Core.Connection.ConnectionHolder.Company;
                    DecimalSeparator = resultRecordset.Fields.Item("DecSep").Value;
                    ThousandSeparator = resultRecordset.Fields.Item("ThousSep").Value;

                    QueryManager qm2 = new QueryManager();
                    qm2.CommandText = string.Format(QueryResourceManager.GetResurce("GetPrecisionForUser"), company.UserSignature);
                    using (CTRecordset tmpRecordset = qm2.Execute(string.Empty))
                    {
                        // The user's separators are used only when exactly one row comes back;
                        // zero or several rows keep the company-wide values.
                        if (tmpRecordset.RecordCount == 1)
                        {

                            DecimalSeparator = tmpRecordset.Fields.Item(0).Value;
                            ThousandSeparator = tmpRecordset.Fields.Item(1).Value;
                        }
                    }
                    // Built after the user override so that every later value reflects the final
                    // decimal places.
                    PriceDecimalFormat = GenerateDecimalFormat(PriceDecimalPlaces);
                    QuantityDecimalFormat = GenerateDecimalFormat(QuantityDecimalPlaces);
                    // The invariant culture's format is cloned so that changing separators and
                    // digit counts does not alter the shared read-only instance.
                    PriceNumberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
                    PriceNumberFormat.NumberDecimalSeparator = DecimalSeparator;
                    PriceNumberFormat.NumberGroupSeparator = ThousandSeparator;
                    // NumberDecimalDigits affects only numeric format specifiers such as "N";
                    // custom patterns like the generated ones set their own digit count.
                    PriceNumberFormat.NumberDecimalDigits = PriceDecimalPlaces;
                    
                    QuantityNumberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                    QuantityNumberFormat.NumberDecimalSeparator = DecimalSeparator;
                    QuantityNumberFormat.NumberGroupSeparator = ThousandSeparator;
                    QuantityNumberFormat.NumberDecimalDigits = QuantityDecimalPlaces;

                }
            }
            catch { }
        }

        /// <summary>
        /// Builds a custom numeric format with a group separator, at least one integer digit and a
        /// fixed number of decimals, for example 3 gives "#,0.000". With 0 or a negative count the
        /// loop does not run, and the result is "#,0." with a trailing point.
        /// </summary>
        private static string GenerateDecimalFormat(int decimalPlaces)
        {

            string result = @"#,0.";

            for (int i = 1; i <= decimalPlaces; i++)
                result += "0";

            return result;
        }
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key must appear only once; because this
        /// runs in the static constructor, such an error would make the type unusable.
        /// </summary>
        static void InitializeColumnTranslations()
        {

            ColumnTranslations.Add("2", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_RowNoColumnTitle"));
            ColumnTranslations.Add("3", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CollapsedColumnTitle"));
            ColumnTranslations.Add("4", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_HiddenColumnTitle"));
            ColumnTranslations.Add("5", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_GuidColumnTitle"));
            ColumnTranslations.Add("6", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_ParGuidColumnTitle"));
            ColumnTranslations.Add("7", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnTitle"));
            // Keys 8 to 12 and 39 to 42 take the type column's valid-value messages rather than
            // column-title messages.
            ColumnTranslations.Add("8",  Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_FinalGood"));
            ColumnTranslations.Add("9",  Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_SemiGood"));
            ColumnTranslations.Add("10", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_RawMaterial"));
            ColumnTranslations.Add("11", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"));
            ColumnTranslations.Add("12", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"));
            ColumnTranslations.Add("13", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_ItemCodeColumnTitle"));
            ColumnTranslations.Add("14", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_ItemNameColumnTitle"));
            ColumnTranslations.Add("15", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_RevCodeColumnTitle"));
            ColumnTranslations.Add("16", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_WhsCodeColumnTitle"));
            ColumnTranslations.Add("17", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_QuantityColumnTitle"));
            ColumnTranslations.Add("18", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_AtlMatColumnTitle"));
            ColumnTranslations.Add("19", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_AtlResColumnTitle"));
            ColumnTranslations.Add("20", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_AtlFixColumnTitle"));
            ColumnTranslations.Add("21", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_AtlVarColumnTitle"));
            ColumnTranslations.Add("22", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_AtlTotalColumnTitle"));
            ColumnTranslations.Add("23", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_LlMatColumnTitle"));
            ColumnTranslations.Add("24", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_LlResColumnTitle"));
            ColumnTranslations.Add("25", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_LlFixColumnTitle"));
            ColumnTranslations.Add("26", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_LlVarColumnTitle"));
            ColumnTranslations.Add("27", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_LlTotalColumnTitle"));
            ColumnTranslations.Add("28", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CaMatColumnTitle"));
            ColumnTranslations.Add("29", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CaResColumnTitle"));
            ColumnTranslations.Add("30", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CaFixColumnTitle"));
            ColumnTranslations.Add("31", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CaVarColumnTitle"));
            ColumnTranslations.Add("32", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_CaTotalColumnTitle"));
            ColumnTranslations.Add("33", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TcMatColumnTitle"));
            ColumnTranslations.Add("34", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TcResColumnTitle"));
            ColumnTranslations.Add("35", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TcFixColumnTitle"));
            ColumnTranslations.Add("36", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TcVarColumnTitle"));
            ColumnTranslations.Add("37", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TcTotalColumnTitle"));
            ColumnTranslations.Add("38", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TotalValueColumnTitle"));
            ColumnTranslations.Add("39", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Routing"));
            ColumnTranslations.Add("40", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Operation"));
            ColumnTranslations.Add("41", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Resource"));
            ColumnTranslations.Add("42", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_ResourceDetails"));


        }
        #region Instance mananger

        /// <summary>
        /// Returns the manager registered for the form id, or null when none is registered, so
        /// callers must check the result. PostSharp's Log aspect records the call.
        /// </summary>
        [Log]
        static public CostedBillOfMaterialsGuiManager GetInstance(string formId)
        {
            if (Instances.ContainsKey(formId)) return Instances[formId];
            else return null;
        }
        /// <summary>
        /// Removing a form id that is not registered does nothing, so calling this twice for the
        /// same form is harmless.
        /// </summary>
        [Log]
        static public void DisposeInstance(string formId)
        {
            if (Instances.ContainsKey(formId)) Instances.Remove(formId);
        }
        #endregion

        #region Table and Form initialization

        /// <summary>
        /// Starts at zero for each new instance; nothing in this code sets it.
        /// </summary>
        internal int DepthLevel;

      #endregion
    }
}
