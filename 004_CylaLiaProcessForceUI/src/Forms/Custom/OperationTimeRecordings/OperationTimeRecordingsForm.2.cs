/*
 * Prepares the operation time recording form when it opens in the SAP Business One client. It
 * switches between two account columns based on a company setting and fills the series and copy-to
 * combo boxes. When series exist, it assigns a default series and document number, then binds user
 * fields and distribution-rule columns through a document object. It finally enlarges the form
 * back to at least its XML size. Setup errors are reported and swallowed, and the form is always
 * shown and unfrozen afterwards. A private helper toggles the dimension columns, and a static
 * method returns the default series.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.CFL;
using CylaLia.Core.DI.Database.DBDataSources;
using CylaLia.Core.DI.Database.DBDataSources.RecordsAdapters;
using CylaLia.Core.DI.Database.DBDataSources.Storages;
using SAPbouiCOM;
using CylaLia.Core.DI.Database.ResultSet;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.UDO.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Elements.Voyage;
using CylaLia.Core.BaseForms.UDF;
using CylaLia.Core.CFL.Data;
using CylaLia.Core.Connection;
using CylaLia.Core.Data;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.DBFields;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Resources.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.CFL;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UBL;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Accelerators;
using CylaLia.ProcessForce.API.Accelerators.Planning;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Costing.Queries;
using CylaLia.ProcessForce.UI.Resolver;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    [LoadForm(@"UI\Forms\Custom\OperationTimeRecordings\DORBEFEN_OperationTimeRecordingsForm.xml", new[] { "DORBEFEN_86" }, RequiredLicenceType.OperationTimeRecording, RequiredLicenceType.BasicUI)]
    public class OperationTimeRecordingsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suppresses redraws while many items change; the finally block releases
                // the freeze even when setup fails.
                form.Freeze(true);
                Matrix lineMatrix = form.Items.Item("lines").Specific;

                // When the CINF setting EnbSgmnAct reads Y, acctccol is hidden, otherwise AcCo2Col
                // is, so only one of the two account columns is hidden.
                if (Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture))
                {
                    lineMatrix.Columns.Item("acctccol").Visible = false;
                }
                else
                {
                    lineMatrix.Columns.Item("AcCo2Col").Visible = false;
                }
                Items items = form.Items;
                // The document object, created with an empty key, drives user-field setup,
                // distribution-rule column setup and the form load/save round trip below.
                IOperationTimeRecording udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.exOperationTimeRecording);

                UDFInitializator.InitializeUserFields(udo, ref form);

                var cbx_ser = items.Item("preSrsCbx").Specific as ComboBox;
                cbx_ser.ExpandType = BoExpandType.et_DescriptionOnly;
                var txtEditNum = items.Item("porDNmBox").Specific;
                ButtonCombo copyToCbx = form.Items.Item("CpyTo").Specific;
                copyToCbx.ValidValues.Add("TOADT", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
                // The series list is loaded for add mode; its count decides below whether a
                // default series and number are written.
                cbx_ser.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);
                ((ButtonCombo)items.Item("CpyTo").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "lines", new[] { "oprstat", "ttcol" }, BoExpandType.et_DescriptionOnly);

                // With no series loaded, the form mode and header values are left untouched; a
                // form already in view mode also keeps that mode.
                if (cbx_ser.ValidValues.Count > 0)
                {
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_ADD_MODE;
                    var newNum = 0;
                    // The series is returned while the next document number comes back through the
                    // ref argument.
                    var newSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref newNum);
                    // Both values go into row 0 of the header data source, which holds the single
                    // header record.
                    DBDataSource source = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
                    source.SetValue("Series", 0, newSeries.ToString());
                    source.SetValue("DocNum", 0, newNum.ToString());
                }

                // Points the form's settings at the lines matrix.
                form.Settings.MatrixUID = "lines";

                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(udo, ref form);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // The branch column is hidden when branches are not enabled.
                if (!Core.DI.Tools.ItemUtils.BrancheEnabled())
                    (form.Items.Item("lines").Specific as Matrix).Columns.Item("branch").Visible = false;

                ((UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // The form is frozen again, because the resizer call above may have changed the
                // layout.
                form.Freeze(true);
                // The form is never shrunk below its XML size: with an XML height of 400 and a
                // current height of 350 it becomes 400, while a height of 500 is kept.
                var height = (form.Height < originalXmlHeight) ? originalXmlHeight : form.Height;
                var width = (form.Width < originalXmlWidth) ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                // The error is shown on the status bar and registered but not rethrown, so the
                // form still opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so the user always gets a visible, unfrozen
                // form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Shows columns Dim1 through DimN, where N is the configured dimension count, and hides
        // the rest up to Dim5; with 3 dimensions, Dim1–Dim3 are shown and Dim4–Dim5 hidden.
        private void SetDistributionRuleControls(Form form)
        {
            Dictionary<int, string> itemIDs = new Dictionary<int, string>()
            {
                {1, "Dim1"},
                {2, "Dim2"},
                {3, "Dim3"},
                {4, "Dim4"},
                {5, "Dim5"}
            };
            Items items = form.Items;
            Item item = items.Item("lines");
            Matrix specific = item.Specific as Matrix;
            Columns columns = specific.Columns;
            try
            {
                // The dimension count sets where the visible range ends and the hidden range
                // begins.
                int dimensionNo = Configuration.GetDimensionNo("");
                int num = 5;
                for (int index = 1; index <= dimensionNo; ++index)
                {
                    Column column = columns.Item(itemIDs[index]);
                    try
                    {
                        column.Visible = true;
                    }
                    finally
                    {
                        // Each column's COM reference is released as soon as its visibility is
                        // set, including when setting it throws.
                        Memory.ReleaseComObject(column);
                    }
                }

                for (int index = dimensionNo + 1; index <= num; ++index)
                {
                    Column column = columns.Item(itemIDs[index]);
                    try
                    {
                        column.Visible = false;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                // The container COM objects are released in reverse order of acquisition, after
                // both loops.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        // Returns only the default series for this form type; the document number written to the
        // ref argument is discarded.
        public static int GetDefaultSeries()
        {
            try
            {
                int defaultSeries = 0;
                return DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref defaultSeries);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new exception that keeps the original as its inner
                // exception.
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
