/*
 * Fills and selects document-series combo boxes on SAP Business One UI forms, and looks up series
 * and document numbers. InitializeSeriesComboBox loads the series for an object code, then asks
 * GetDefaultSeries which one to preselect. SetSeriesComboBox selects a series the caller already
 * knows. GetDefaultSeries prefers the current user's row in NNM2 and falls back to the DfltSeries
 * column of ONNM. GetNextDocumentNumber reads NextNumber from NNM1.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WinForm;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class DocumentSeriesTools
    {
        public static void InitializeSeriesComboBox(SAPbouiCOM.Form form, string comboBoxId, string objectCode)
        {
            if (!string.IsNullOrEmpty(comboBoxId) && !string.IsNullOrEmpty(objectCode))
            {
                // Load series for the combo box
                var seriesCombo = form.Items.Item(comboBoxId).Specific as ComboBox;
                // Series are loaded in view mode, and their values are later compared as strings
                // with the default series number.
                seriesCombo.ValidValues.LoadSeries(objectCode, BoSeriesMode.sf_View);

                // Set default series
                int defaultSeries = GetDefaultSeries(objectCode);
                // Zero means no default was found, so this method selects no item.
                if (defaultSeries != 0)
                {
                    for (int i = 0; i < seriesCombo.ValidValues.Count; i++)
                    {
                        if (seriesCombo.ValidValues.Item(i).Value == defaultSeries.ToString())
                        {
                            // Selection is by index of the first item whose value matches. A
                            // default that is not in the loaded list selects nothing.
                            seriesCombo.Select(i, BoSearchKey.psk_Index);
                            break;
                        }
                    }
                }
            }
        }

        public static int GetDefaultSeries(string objectCode)
        {
            var query = new QueryManager();
            query.SimpleTableName = "NNM2";
            query.SetSimpleResultFields(new[] { "Series" });
            query.SetSimpleWhereFields(new[] { "ObjectCode", "UserSign" });

            using (var rsUserDefaults = query.ExecuteSimpleParameters(""
                , new object[] { objectCode, CylaLia.Core.Connection.ConnectionHolder.Company.UserSignature }))
            {
                // With no NNM2 row for this object code and user, the company-wide default in ONNM
                // is used.
                if (rsUserDefaults.RecordCount == 0)
                {
                    return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty,"ONNM" ,"DfltSeries", "ObjectCode", objectCode);
                }

                dynamic series = rsUserDefaults.Fields.Item("Series").Value;
                // A user row whose Series is null or 0 also falls back to ONNM. For example, a
                // user row with Series 0 returns ONNM's DfltSeries.
                if (series == null || series == 0)
                {
                    return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "ONNM", "DfltSeries", "ObjectCode", objectCode);
                }
                return series;
            }

        }
        public static void SetSeriesComboBox(SAPbouiCOM.Form form, string comboBoxId, string seriesId)
        {
            // The value "0" is treated like a missing series, so nothing is selected.
            if (!string.IsNullOrEmpty(comboBoxId) && !string.IsNullOrEmpty(seriesId) && seriesId != "0")
            {
                var seriesCombo = form.Items.Item(comboBoxId).Specific as ComboBox;

                for (int i = 0; i < seriesCombo.ValidValues.Count; i++)
                {
                    if (seriesCombo.ValidValues.Item(i).Value == seriesId.ToString())
                    {
                        seriesCombo.Select(i, BoSearchKey.psk_Index);
                        break;
                    }
                }
            }
        }

        public static int GetNextDocumentNumber(string objectCode, int seriesId)
        {
            // A missing object code or a series of 0 or below returns 1 without querying.
            if (string.IsNullOrEmpty(objectCode) || seriesId <= 0)
                return 1;
            // The NNM1 row is matched on both object code and series.
            return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "NNM1", "NextNumber", new[] { "ObjectCode", "Series" }, new object[] { objectCode, seriesId });
        }
    }
}
