/*
 * Drives the substitute report form. InitializeForm shows it, SetInformation writes a translated
 * caption into the InfoLbl label, and LoadData appends report rows to the "Data" data table and
 * refreshes the DataMtx matrix from it. Each helper gets its COM wrappers at the start and
 * releases them in finally, so callers pass only the form and their values.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport {
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/SubstituteReport/SubstituteReportForm.xml", new string[] {
            "DORBEFEN_SubRep"}, API.RequiredLicenceType.SubstitutesManagement, global::CylaLia.ProcessForce.API.RequiredLicenceType.BaseNewMfg)]
    internal class SubstituteReportForm : AbstractFormInitializer {

        public SubstituteReportForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form) {
            try {
                // An exception from freezing is reported through ExceptionHandler and not
                // rethrown; finally then shows and unfreezes the form in either case.
                form.Freeze(true);
            } catch (Exception e) {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            } finally {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The five codes fill the translated message's arguments in the order given, and the
        // result replaces the label's current caption.
        internal static void SetInformation(SAPbouiCOM.Form form, string subCode, string subRevCode, string subWhsCode, string bomCode, string bomRevCode) {
            
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item infoItem = items.Item("InfoLbl");
            SAPbouiCOM.StaticText specificInfoItem = infoItem.Specific as SAPbouiCOM.StaticText;

            try {
                specificInfoItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_SubsitutesReportForItemInfo", subCode, subRevCode, subWhsCode, bomCode, bomRevCode);
            } finally {
                // Wrappers are released in reverse order of acquisition, the label before the item
                // and the item before the items collection.
                Memory.ReleaseComObject(specificInfoItem);
                Memory.ReleaseComObject(infoItem);
                Memory.ReleaseComObject(items);
            }
        }

        // Rows are appended and existing rows in "Data" are kept. Each new row is written at index
        // RowNo - 1, so RowNo must be 1-based and match the position the append produces. For
        // example, an empty table fed rows numbered 1, 2 and 3 grows to one, two and three rows,
        // and the writes land at indexes 0, 1 and 2.
        internal static void LoadData(SAPbouiCOM.Form form, List<SubstituteReportRow> substitites) {
            
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item dataMatrixItem = items.Item("DataMtx");
            SAPbouiCOM.Matrix specificDataMatrix = dataMatrixItem.Specific as SAPbouiCOM.Matrix;

            try {
                foreach (SubstituteReportRow row in substitites) {
                    dataRows.Add(1);

                    dataTable.SetValue("RowNo", row.RowNo - 1, row.RowNo);
                    dataTable.SetValue("SubCode", row.RowNo - 1, row.SubstituteCode);
                    dataTable.SetValue("SubName", row.RowNo - 1, row.SubstituteName);
                    dataTable.SetValue("SubRevCode", row.RowNo - 1, row.SubstituteRevisionCode);
                    // A date whose year is 1899 is written as an empty string; any other date is
                    // written as yyyyMMdd text.
                    dataTable.SetValue("ValidFrom", row.RowNo - 1, row.ValidFrom.Year == 1899 ? "" : row.ValidFrom.ToString("yyyyMMdd"));
                    dataTable.SetValue("ValidTo", row.RowNo - 1, row.ValidTo.Year == 1899 ? "" : row.ValidTo.ToString("yyyyMMdd"));
                    // Conversion uses the invariant culture, so a textual value parses with '.' as
                    // the decimal separator whatever the user's locale.
                    dataTable.SetValue("Ratio", row.RowNo - 1, Convert.ToDouble(row.Ratio, CultureInfo.InvariantCulture));
                    dataTable.SetValue("InStock", row.RowNo - 1, Convert.ToDouble(row.InStock, CultureInfo.InvariantCulture));
                    dataTable.SetValue("ReqQty", row.RowNo - 1, Convert.ToDouble(row.RequiredQuantity, CultureInfo.InvariantCulture));
                    dataTable.SetValue("Remarks", row.RowNo - 1, row.Remarks);
                }
                // The matrix is refreshed once, after all rows are written, and not once per row.
                specificDataMatrix.LoadFromDataSourceEx(false);
            } finally {

                // Released child before parent, from the matrix back to the data source, even when
                // a SetValue call throws.
                Memory.ReleaseComObject(specificDataMatrix);
                Memory.ReleaseComObject(dataMatrixItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        internal class Controls {

            internal class Data {

                internal class Columns {
                }
            }
        }

        internal class DataSources {

            internal class DataTables {

                internal class Data {

                    internal class Columns {
                    }
                }
            }

            internal class DbDataSources {
            }

            internal class UserDataSources {

                internal class Header {
                }
            }
        }

        internal class ChooseFromLists {
        }

        internal class ContextMenu {
        }
    }
}
