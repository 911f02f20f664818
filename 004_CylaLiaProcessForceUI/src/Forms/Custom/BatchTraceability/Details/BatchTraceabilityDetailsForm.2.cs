/*
 * Prepares a form whose "Docs" matrix lists document rows. InitializeForm freezes the form, fills
 * the valid values of the matrix's DocType column, binds every matrix column to the same-named
 * column of the "Docs" data table, and then makes the DocType and Direction columns show
 * descriptions only. The DocType values come from three system field value lists plus a fixed "QC"
 * entry, with codes already added skipped. Any failure in these steps is shown in the status bar
 * and registered, and the form is still shown and unfrozen afterwards. GetScalingData names the
 * items the resizing logic adjusts.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Details
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.UI.Tools;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using RecordSet = SAPbobsCOM.Recordset;

    /// <summary>
    /// Loads the form layout from this XML under form type "DORBEFEN_BTDt" for every licence type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/BatchTraceability/Details/DORBEFEN_BatchTraceabilityDetailsForm.xml", new[] {"DORBEFEN_BTDt"},
        RequiredLicenceType.All)]
    internal class BatchTraceabilityDetailsForm : AbstractFormInitializer
    {
        public BatchTraceabilityDetailsForm(Application application) : base(application) { }

        // These nested classes and the DataSources ones below declare no members, so the methods
        // refer to items, columns and data tables by string literals such as "Docs".
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Documents
            {
                public Documents()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Documents
                {
                    public Documents()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        // The three steps run in this order so the DocType valid values exist before the column is
        // switched to show only descriptions.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing after each change; the finally block
                // always unfreezes it.
                form.Freeze(true);
                InitializeDocumentTypeComboBox(form);
                InitializeMatrix(form);
                InitializeComboBoxColumns(form);
            }
            catch (Exception ex)
            {
                // The error is reported and registered but not rethrown, so the form still opens,
                // possibly with some columns unfilled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so the form never stays hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns the item IDs "1", "Rct" and "Docs" with their flags for the resizing logic;
        // "Docs" is the matrix that the other methods fill.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<CylaLia.Core.UI.Resizing.Control> {
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("Rct", true, true),
                new CylaLia.Core.UI.Resizing.Control("Docs", true, true),
            };
        }

        private void InitializeComboBoxColumns(Form form)
        {
            var docMatrix = form.Items.Item("Docs").Specific as Matrix;
            // Description-only display makes a cell show the description from the column's valid
            // values instead of the stored code, e.g. the text added for a BaseType code rather
            // than the code itself.
            docMatrix.Columns.Item("DocType").ExpandType = BoExpandType.et_DescriptionOnly;

            docMatrix.Columns.Item("Direction").ExpandType = BoExpandType.et_DescriptionOnly;
        }

        // Each column is bound by the same name in matrix and data table, so a column renamed in
        // one must be renamed in the other; an exception here is caught by InitializeForm.
        private void InitializeMatrix(Form form)
        {
            var documentsDataTable = form.DataSources.DataTables.Item("Docs");
            var matrix = form.Items.Item("Docs").Specific as Matrix;

            matrix.Columns.Item("RowNo").DataBind.Bind("Docs", "RowNo");
            matrix.Columns.Item("DocType").DataBind.Bind("Docs", "DocType");
            matrix.Columns.Item("DocDate").DataBind.Bind("Docs", "DocDate");
            matrix.Columns.Item("DocEntry").DataBind.Bind("Docs", "DocEntry");
            matrix.Columns.Item("DocNum").DataBind.Bind("Docs", "DocNum");
            matrix.Columns.Item("DocRow").DataBind.Bind("Docs", "DocRow");
            matrix.Columns.Item("WhsCode").DataBind.Bind("Docs", "WhsCode");
            matrix.Columns.Item("BPCode").DataBind.Bind("Docs", "BPCode");
            matrix.Columns.Item("BPName").DataBind.Bind("Docs", "BPName");

            matrix.Columns.Item("MrDocEntry").DataBind.Bind("Docs", "MrDocEntry");
            matrix.Columns.Item("MrDocNum").DataBind.Bind("Docs", "MrDocNum");

            matrix.Columns.Item("CpDocEntry").DataBind.Bind("Docs", "CpDocEntry");
            matrix.Columns.Item("CpDocNum").DataBind.Bind("Docs", "CpDocNum");

            matrix.Columns.Item("Qty").DataBind.Bind("Docs", "Qty");
            matrix.Columns.Item("Allocated").DataBind.Bind("Docs", "Allocated");
            matrix.Columns.Item("Direction").DataBind.Bind("Docs", "Direction");
        }

        private void InitializeDocumentTypeComboBox(Form form)
        {
            try
            {
                Column DocumentTypeColumn = (form.Items.Item("Docs").Specific as Matrix).Columns.Item("DocType");
                // Tracks codes already added, so the second and third sources add only codes not
                // seen before.
                List<string> list = new List<string>();
                // The bridge business object supplies GetFieldValidValues, which returns each
                // field's code and description pairs as a recordset.
                SBObob sbobob = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge) as SBObob;
                RecordSet recordSet = sbobob.GetFieldValidValues("OITL", "BaseType");
                // An empty recordset is skipped and the next source is read.
                if (recordSet.RecordCount > 0)
                {
                    while (!recordSet.EoF)
                    {
                        string text = recordSet.Fields.Item(0).Value.ToString();
                        // These three codes are left out of every source.
                        if (text != "0" && text != "-1" && text != "(-")
                        {
                            // Field 0 holds the code stored in the data table and field 1 the
                            // description shown to the user.
                            DocumentTypeColumn.ValidValues.Add(text, recordSet.Fields.Item(1).Value.ToString());
                            list.Add(text);
                        }
                        recordSet.MoveNext();
                    }
                }
                // Each recordset is released before the variable is reused for the next source.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(recordSet);
                recordSet = sbobob.GetFieldValidValues("OJDT", "TransType");
                if (recordSet.RecordCount > 0)
                {
                    while (!recordSet.EoF)
                    {
                        string text = recordSet.Fields.Item(0).Value.ToString();
                        // If a code appears in both OITL and OJDT, the OITL description is kept
                        // and the OJDT one dropped.
                        if (text != "0" && text != "-1" && text != "(-" && !list.Contains(text))
                        {
                            DocumentTypeColumn.ValidValues.Add(text, recordSet.Fields.Item(1).Value.ToString());
                            list.Add(text);
                        }
                        recordSet.MoveNext();
                    }
                }
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(recordSet);
                recordSet = sbobob.GetFieldValidValues("AADP", "ObjList");
                if (recordSet.RecordCount > 0)
                {
                    while (!recordSet.EoF)
                    {
                        string text = recordSet.Fields.Item(0).Value.ToString();
                        if (text != "0" && text != "-1" && text != "(-" && !list.Contains(text))
                        {
                            DocumentTypeColumn.ValidValues.Add(text, recordSet.Fields.Item(1).Value.ToString());
                            list.Add(text);
                        }
                        recordSet.MoveNext();
                    }
                }
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(recordSet);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sbobob);
                // "QC" is added last with a translated description and is not checked against the
                // codes already added.
                DocumentTypeColumn.ValidValues.Add("QC", Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilityDetails_QualityControlTest"));
            }
            catch (Exception ex)
            {
                // Wraps the error with the same message and passes it to InitializeForm's handler.
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
