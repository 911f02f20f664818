/*
 * Prepares a form whose "Docs" matrix lists document rows: it fills the DocType column's
 * selectable codes, binds every matrix column to the same-named column of the "Docs" data table,
 * and makes two combo columns show descriptions. The codes are merged from three field value lists
 * (OITL.BaseType, OJDT.TransType and AADP.ObjList) with no repeats, and a "QC" entry is added at
 * the end. A failure in any step is shown on the status bar and registered, and the form is still
 * made visible and unfrozen. GetScalingData gives the items used when the form is resized.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Details
{
    [LoadForm("DORBEFEN_BTDt", @"UI/Forms/Custom/BatchTraceability/Details/DORBEFEN_BatchTraceabilityDetailsForm.xml", new string[] {"DORBEFEN_BTDt"}, RequiredLicenceType.UnlimitedProductionDocuments, RequiredLicenceType.ProcessForce)]
    internal class BatchTraceabilityDetailsForm : AbstractFormInitializer
    {
        public BatchTraceabilityDetailsForm(Application application) : base(application)
        {
        }

        // Runs the steps in a fixed order: the DocType codes are added first, then the bindings,
        // then the description-only display, which relies on those codes being present.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while many column and valid-value changes
                // are made.
                form.Freeze(true);
                InitializeDocumentTypeComboBox(form);
                InitializeMatrix(form);
                InitializeComboBoxColumns(form);
            }
            catch (Exception ex)
            {
                // Errors from any step, including the one rethrown by
                // InitializeDocumentTypeComboBox, end here, so later steps are skipped but the
                // form still opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // In finally so that even a partly initialized form is shown and never left
                // frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            List<Control> scalingData = new List<Control>(1);
            
            scalingData.Add(new Control("1", false));
            scalingData.Add(new Control("Rct", true, true));
            scalingData.Add(new Control("Docs", true, true));

            return scalingData;
        }

        private void InitializeComboBoxColumns(Form form)
        {
            Matrix grid = (Matrix) form.Items.Item("Docs").Specific;
            // Description-only makes the cell show the text stored with each valid value (for
            // example the OITL description) rather than the numeric code.
            grid.Columns.Item("DocType").ExpandType = BoExpandType.et_DescriptionOnly;
            grid.Columns.Item("Direction").ExpandType = BoExpandType.et_DescriptionOnly;
        }

        private void InitializeMatrix(Form form)
        {
            form.DataSources.DataTables.Item("Docs");
            Matrix grid = (Matrix) form.Items.Item("Docs").Specific;
        
            // Each matrix column is bound to the data table column of the same name, so the rows
            // shown come from the "Docs" data table and not from the matrix itself.
            grid.Columns.Item("RowNo").DataBind.Bind("Docs", "RowNo");
            grid.Columns.Item("DocType").DataBind.Bind("Docs", "DocType");
            grid.Columns.Item("DocDate").DataBind.Bind("Docs", "DocDate");
            grid.Columns.Item("DocEntry").DataBind.Bind("Docs", "DocEntry");
            grid.Columns.Item("DocNum").DataBind.Bind("Docs", "DocNum");
            grid.Columns.Item("DocRow").DataBind.Bind("Docs", "DocRow");
            grid.Columns.Item("WhsCode").DataBind.Bind("Docs", "WhsCode");
            grid.Columns.Item("BPCode").DataBind.Bind("Docs", "BPCode");
            grid.Columns.Item("BPName").DataBind.Bind("Docs", "BPName");
            grid.Columns.Item("MrDocEntry").DataBind.Bind("Docs", "MrDocEntry");
            grid.Columns.Item("MrDocNum").DataBind.Bind("Docs", "MrDocNum");
            grid.Columns.Item("CpDocEntry").DataBind.Bind("Docs", "CpDocEntry");
            grid.Columns.Item("CpDocNum").DataBind.Bind("Docs", "CpDocNum");
            grid.Columns.Item("Qty").DataBind.Bind("Docs", "Qty");
            grid.Columns.Item("Allocated").DataBind.Bind("Docs", "Allocated");
            grid.Columns.Item("Direction").DataBind.Bind("Docs", "Direction");       
        }

        private void InitializeDocumentTypeComboBox(Form form)
        {
            try
            {
                Column column = (form.Items.Item("Docs").Specific as Matrix).Columns.Item("DocType");

                List<string> validValues = new List<string>();
                SBObob oBridge =
                (SBObob) ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge);
                // In each returned recordset, field 0 holds the code stored in the cell and field
                // 1 holds the description shown to the user.
                var recordset = oBridge.GetFieldValidValues("OITL", "BaseType");
                if (recordset.RecordCount > 0)
                {
                    while (!recordset.EoF)
                    {
                        string objType = recordset.Fields.Item(0).Value.ToString();
                        // Rows with the codes "0", "-1" and "(-" are never offered as choices.
                        if (objType != "0" && objType != "-1" && objType != "(-")
                        {
                            column.ValidValues.Add(objType, recordset.Fields.Item(1).Value.ToString());
                            // validValues remembers the codes already added so that the next two
                            // sources can skip them.
                            validValues.Add(objType);
                        }
                        
                        recordset.MoveNext();
                    }
                }

                // Each recordset is released before the variable is reused for the next query, and
                // the bridge is released once all three are read.
                Memory.ReleaseComObject(recordset);
                recordset = oBridge.GetFieldValidValues("OJDT", "TransType");
                if (recordset.RecordCount > 0)
                {
                    while (!recordset.EoF)
                    {
                        string objType = recordset.Fields.Item(0).Value.ToString();
                        // The first source to supply a code keeps its description: if OITL already
                        // added code "13", the TransType row for "13" is skipped.
                        if (objType != "0" && objType != "-1" && objType != "(-" && !validValues.Contains(objType))
                        {
                            column.ValidValues.Add(objType, recordset.Fields.Item(1).Value.ToString());
                            validValues.Add(objType);
                        }
                        
                        recordset.MoveNext();
                    }
                }

                Memory.ReleaseComObject(recordset);
                recordset = oBridge.GetFieldValidValues("AADP", "ObjList");
                if (recordset.RecordCount > 0)
                {
                    while (!recordset.EoF)
                    {
                        string objType = recordset.Fields.Item(0).Value.ToString();
                        if (objType != "0" && objType != "-1" && objType != "(-" && !validValues.Contains(objType))
                        {
                            column.ValidValues.Add(objType, recordset.Fields.Item(1).Value.ToString());
                            validValues.Add(objType);
                        }
                        
                        recordset.MoveNext();
                    }
                }
                
                Memory.ReleaseComObject(recordset);
                Memory.ReleaseComObject(oBridge);

                // "QC" is not taken from any field list and is added without a duplicate check;
                // its description comes from the translation key.
                column.ValidValues.Add("QC", Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilityDetails_QualityControlTest"));

            }
            catch (Exception exception)
            {
                // The exception is wrapped and rethrown so that InitializeForm's handler reports
                // it and the later steps are skipped.
                throw new Exception(exception.Message, exception);
            }
        }

        internal class Controls
        {
            internal class Documents
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Documents
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
            }
        }
    }
}
