/*
 * Prepares the order recommendation form as the SAP Business One UI loads it. With the form
 * frozen, it sets column "8" of matrix "3" to show descriptions and fills the "yca" button combo
 * with two choices. It then appends one editable matrix column per user-defined field of the
 * @DORBEFEN_ORCM table, and finally puts the form in OK mode. The static members are shared by
 * every instance of the form, so they keep their values between initializations.
 */
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Database.Tools.Comparsion;
using CylaLia.ProcessForce.Models.MRP;
using CylaLia.ProcessForce.Models.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation.EnumExtensions;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation
{
    [LoadForm("DORBEFEN_OrdRec", "UI/Forms/Custom/MRP/OrderRecommendation/DORBEFEN_OrderRecommendationForm.xml", new string[] { "OrderRecommendationFormInitValue" }, RequiredLicenceType.Pro, RequiredLicenceType.ProMRP)]
    internal class OrderRecommendationForm : Core.UI.Forms.AbstractFormInitializer
    {
        #region LoadForm

        internal class Controls
        {
            internal class OrderRecommendationData
            {
                internal class Columns
                {
                }
            }
        }

        #endregion LoadForm

        #region ChooseFromLists CFLS

        internal class ChooseFromLists
        {
        }

        #endregion ChooseFromLists CFLS

        #region DataSources

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class OrderRecommendationData
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        #endregion DataSources

        #region YouCanAlso
        // Static, so the list persists across form instances; it starts with a capacity of one but
        // grows as needed.
        public static List<ProcessedOrderRecommendation> OrderRecommendationDocNo { get; set; } = new List<ProcessedOrderRecommendation>(1);

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderRecommendationForm"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        public OrderRecommendationForm(Application application) : base(application)
        {
        }

        // Static flag shared by all instances; it starts false and nothing here changes it.
        public static bool IsExecutedFromMrpWizard { get; set; } = false;

        // Maps each full "U_" field name to the matrix column id actually used, which may be
        // shortened; it is rebuilt on every initialization.
        internal static Dictionary<string, string> UserDataFieldColumnIds = new Dictionary<string, string>();

        public class YouCanAlsoTypes
        {
        }

        /// <summary>
        /// This method will be called by the LoadForm method
        /// Within this method you can customize the form according to your needs
        /// </summary>
        /// <param name="form">Form object (SAPbouiCOM)</param>
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Any failure in the setup steps is reported in the status bar rather than rethrown,
            // and the finally block still shows and unfreezes the form.
            try
            {
                form.Freeze(true);
                SetComboBoxes(form);
                SetComboButton(form);
                AddUserDataFieldColumns(form);

                // Points the form settings at the same matrix "3" that received the user-defined
                // field columns.
                form.Settings.MatrixUID = "3";
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs on success or failure, so the form never stays hidden or frozen.
                form.VisibleEx = true;
                form.EnableFormatSearch();
                form.Freeze(false);
            }
        }

        private void AddUserDataFieldColumns(SAPbouiCOM.Form form)
        {
            // Clearing first keeps the later Add calls from throwing on keys left by an earlier
            // initialization.
            UserDataFieldColumnIds.Clear();
            var matrix = form.Items.Item("3").Specific as Matrix;
            var userDataFields = GetUserDataFields();
            var columnUidIdentifier = 0;
            foreach (var userDataField in userDataFields)
            {
                var fullUserDataFieldColumnUid = $"U_{userDataField.Name}";
                var userDataFieldColumnUid = fullUserDataFieldColumnUid;
                // Ids longer than ten characters are cut to ten after a counter prefix, e.g.
                // "U_ProductionQty" with counter 0 becomes "0U_Product". The counter rises only
                // for shortened ids, so two long fields with the same start get "0U_..." and
                // "1U_...". Names of ten characters or fewer are used as they are.
                if (fullUserDataFieldColumnUid.Count() > 10)
                {
                    userDataFieldColumnUid = $"{columnUidIdentifier}{fullUserDataFieldColumnUid}".Substring(0, 10);
                    columnUidIdentifier++;
                }
                var column = matrix.Columns.Add(userDataFieldColumnUid, BoFormItemTypes.it_EDIT);
                column.TitleObject.Sortable = true;
                column.TitleObject.Caption = userDataField.Description;
                column.Width = 50;
                // Float fields are right-justified so numbers line up.
                if (userDataField.Type.Equals(FieldType.Float))
                {
                    column.RightJustified = true;
                }

                // Dictionary.Add throws if two fields produce the same full "U_" name.
                UserDataFieldColumnIds.Add(fullUserDataFieldColumnUid, userDataFieldColumnUid);
            }
        }

        // Reads the user-defined field metadata for @DORBEFEN_ORCM, skips the four names in the
        // exclusion list, and returns the rest in query order. It returns an empty list when the
        // query finds no rows.
        internal List<UserDataField> GetUserDataFields()
        {
            var result = new List<UserDataField>(1);
            var headerUdfExclusion = new List<string> { "PFVersion", "PFDBVersion", "OrdRcmDocNo", "CardCode" };

            // The using block disposes the query result even on an early return.
            using (var UdfsDb = new API.Queries.SystemQueries.BaseSystemQueries().GetUserDataFieldsToCompare("", "@DORBEFEN_ORCM", ""))
            {
                if (UdfsDb.RecordCount == 0)
                {
                    return result;
                }

                for (var i = 0; i < UdfsDb.RecordCount; i++)
                {
                    var table = UdfsDb.Fields.Item("Table").Value;
                    // Only rows for exactly this table are kept; rows for any other table are
                    // still stepped past.
                    if (table == "@DORBEFEN_ORCM")
                    {
                        var fieldName = UdfsDb.Fields.Item("Name").Value;
                        if (!headerUdfExclusion.Contains(fieldName))
                        {
                            var userDataField = new UserDataField(fieldName, UdfsDb.Fields.Item("Description").Value, UdfsDb.Fields.Item("Type").Value, UdfsDb.Fields.Item("SubType").Value, UdfsDb.Fields.Item("Size").Value, UdfsDb.Fields.Item("DefaultValue").Value, UdfsDb.Fields.Item("IsMandatory").Value);
                            result.Add(userDataField);
                        }
                    }
                    // MoveNext runs for every row, kept or skipped. Without it the loop would read
                    // the first row RecordCount times.
                    UdfsDb.MoveNext();
                }
            }

            return result;
        }

        private void SetComboButton(SAPbouiCOM.Form form)
        {
            var collection = form.Items;
            var item = collection.Item("yca");
            var column2 = item.Specific as ButtonCombo;
            var validValues = column2.ValidValues;
            try
            {
                // Shows only the description text of each choice, not its "MOR"/"SMOR" value.
                column2.ExpandType = BoExpandType.et_DescriptionOnly;
                validValues.Add("MOR", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_orderRecAllMors"));
                validValues.Add("SMOR", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_orderRecSelectedMors"));
            }
            finally
            {
                // The COM objects are released in reverse order of acquisition, inside finally, so
                // they are freed even if adding a value throws.
                Core.DI.Tools.Memory.ReleaseComObject(validValues);
                Core.DI.Tools.Memory.ReleaseComObject(column2);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(collection);
            }
        }

        /// <summary>
        /// Sets the combo boxes.
        /// </summary>
        /// <param name="form">The form.</param>
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            var collection = form.Items;
            var item = collection.Item("3");
            var matrix = item.Specific as Matrix;
            var collection2 = matrix.Columns;
            // Column "8" of matrix "3" is set to show descriptions only; the same matrix later
            // receives the user field columns.
            var column = collection2.Item("8");
            try
            {
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(column);
                Core.DI.Tools.Memory.ReleaseComObject(collection2);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(collection);
            }
        }
        #endregion YouCanAlso
    }
}
