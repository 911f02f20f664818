/*
 * Moves ingredient certificate data between an item ingredient document and the form's "dtCerts"
 * grid data table, and fills the daily intake combo box from a query.
 * LoadCertificatesForSelectedLines copies the certificates of one classification into the grid and
 * ends it with a blank row whose line id is -1. SaveCertificates reads the grid back, deleting,
 * updating or appending certificate lines, and then empties the table. On save, the class code is
 * taken from the grid's first row, so a load for that classification must come first. The
 * remaining helpers append, clear or edit rows in the same table.
 */
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData
{
    internal class ItemIngredientDataFormHelper
    {
        /// <summary>
        /// Adds one valid value per query row, using U_Code as the value and U_Name as the
        /// description. Existing values are not removed first, so each call adds the query rows
        /// again.
        /// </summary>
        public static void FillDailyIntakeCombo(Form frm)
        {
            var comboBox = frm.Items.Item("cmbDayInt").Specific as ComboBox;
            using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.IngredientsQueries.GetIngredientDailyValues(""))
            {
                if (recordSet.RecordCount > 0)
                {
                    while (!recordSet.EoF)
                    {
                        comboBox.ValidValues.Add(recordSet.Fields.Item("U_Code").Value.ToString(), recordSet.Fields.Item("U_Name").Value.ToString());
                        recordSet.MoveNext();
                    }
                }
            }
        }


        /// <summary>
        /// The freeze flag lets a caller that has already frozen the form skip the freeze and
        /// unfreeze here.
        /// </summary>
        internal static void LoadCertificatesForSelectedLines(IItemIngredientData imd, Form frm, int classificationSelectedLine, bool freeze = true)
        {
            var classification = imd;
            try
            {
                if (freeze)
                    frm.Freeze(true);
                // Selects the chosen classification line so that Classifications.U_ClassCode below
                // reads that line's code.
                classification.Classifications.SetCurrentLine(classificationSelectedLine);

                var dataTable = frm.DataSources.DataTables.Item("dtCerts");

                var currentCertIdentificationFilter = new Dictionary<string, string>();

                currentCertIdentificationFilter.Add("U_ClassCode", classification.Classifications.U_ClassCode);
                // The table is emptied before refilling. When the selected line has an empty class
                // code, the grid stays empty and no blank row is added.
                dataTable.Rows.Clear();
                if (!string.IsNullOrEmpty(classification.Classifications.U_ClassCode))
                {
                    var filteredCertificates = classification.Certificates.Where(cer => cer.U_ClassCode == classification.Classifications.U_ClassCode);
                    // The table starts empty and gets one row per written certificate, so index
                    // equals the zero-based position of the row just added.
                    int index = 0;
                    foreach (var cer in filteredCertificates)
                    {
                        if (!string.IsNullOrEmpty(cer.U_ClassCode))
                        {
                            dataTable.Rows.Add();
                            var r = dataTable.Rows.Count;
                            dataTable.SetValue("colLineId", index, cer.U_LineNum);
                            dataTable.SetValue("colClasCde", index, cer.U_ClassCode);
                            dataTable.SetValue("colBpCode", index, cer.U_BPCode);
                            dataTable.SetValue("colBpName", index, cer.U_BPCode);
                            dataTable.SetValue("colCerAtt", index, cer.U_Attachment);
                            dataTable.SetValue("colCerCode", index, cer.U_CertNum);
                            dataTable.SetValue("colCerDate", index, cer.U_CertDate);

                            // Only Approved and Pending get their own codes; every other status is
                            // shown as "NA".
                            var status = "NA";
                            if (cer.U_Status == IngredientClasificationStatus.Approved)
                                status = "A";
                            if (cer.U_Status == IngredientClasificationStatus.Pending)
                                status = "P";
                            dataTable.SetValue("colCerStat", index, status);
                            dataTable.SetValue("colCrStDt", index, cer.U_StatDate);
                            dataTable.SetValue("colRemarks", index, cer.U_Remarks);

                            index++;
                        }
                    }
                    // Trailing blank row for user entry. Its line id of -1 tells SaveCertificates
                    // that the row is a new certificate, and it carries the class code so a save
                    // reads it from row 0 even when no certificates matched.
                    dataTable.Rows.Add();
                    int lastCertRow = dataTable.Rows.Count - 1;
                    dataTable.SetValue("colLineId", lastCertRow, -1);
                    dataTable.SetValue("colClasCde", lastCertRow, classification.Classifications.U_ClassCode);
                    dataTable.SetValue("colCerStat", lastCertRow, "NA");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after the catch above has discarded an exception, so the form is
                // unfrozen even when the grid was only partly filled.
                if (freeze)
                    frm.Freeze(false);
            }
        }

        internal static void SaveCertificates(IItemIngredientData imd, Form frm, bool freeze = true)
        {
            // save cert data from grid;
            var certsDataTable = frm.DataSources.DataTables.Item("dtCerts");
            var linesFilter = new List<string>();
            linesFilter.Add("U_ClassCode");
            if (certsDataTable.Rows.Count > 0)
            {
                // All rows were loaded for one classification, so the first row's class code
                // stands for the whole grid.
                string classCode = certsDataTable.GetValue("colClasCde", 0).ToString();
                List<int> existingLineNums = new List<int>();

                //collecting existing lines
                for (int n = 0; n < certsDataTable.Rows.Count; n++)
                {
                    // Line ids of new rows are collected too, as -1.
                    existingLineNums.Add(certsDataTable.GetValue("colLineId", n));
                }
                // The check covers certificates of every class, but the loop below deletes only
                // lines of this grid's class code that no longer appear in the grid.
                if (imd.Certificates.Count(cer => !existingLineNums.Contains(cer.U_LineNum)) > 0)
                {
                    //deleting not showed lines
                    for (int n = imd.Certificates.Count - 1; n >= 0; n--)
                    {
                        // Walks from the end so that DelRowAtPos does not shift the positions
                        // still to be visited.
                        imd.Certificates.SetCurrentLine(n);
                        if (imd.Certificates.U_ClassCode == classCode && !existingLineNums.Contains(imd.Certificates.U_LineNum))
                        {
                            imd.Certificates.DelRowAtPos(n);
                        }
                    }
                }


                for (int n = 0; n < certsDataTable.Rows.Count; n++)
                {
                    string bpCode = certsDataTable.GetValue("colBpCode", n);
                    string certCode = certsDataTable.GetValue("colCerCode", n);
                    // Rows lacking a BP code or a certificate number are skipped; for example, the
                    // untouched blank row added by the load is never saved.
                    if (!string.IsNullOrEmpty(bpCode) && !string.IsNullOrEmpty(certCode))
                    {
                        int lineNum = certsDataTable.GetValue("colLineId", n);
                        if (lineNum == -1)
                        {
                            // For a new row, the last certificate line is reused when its class
                            // code is empty. Otherwise Add is called first so the values don't
                            // overwrite a line in use.
                            imd.Certificates.SetCurrentLine(imd.Certificates.Count - 1);
                            if (!string.IsNullOrEmpty(imd.Certificates.U_ClassCode))
                                imd.Certificates.Add();
                        }
                        else
                        {
                            // An existing row is matched to its certificate line by U_LineNum and
                            // written in place.
                            for (int i = 0; i < imd.Certificates.Count; i++)
                            {
                                imd.Certificates.SetCurrentLine(i);
                                if (imd.Certificates.U_LineNum == lineNum)
                                    break;
                            }
                        }
                        imd.Certificates.U_ClassCode = classCode;
                        imd.Certificates.U_Attachment = certsDataTable.GetValue("colCerAtt", n);
                        imd.Certificates.U_BPCode = certsDataTable.GetValue("colBpCode", n);
                        // A null grid date is stored as DateTime.MinValue; the same applies to the
                        // status date below.
                        imd.Certificates.U_CertDate = certsDataTable.GetValue("colCerDate", n) == null ? DateTime.MinValue : certsDataTable.GetValue("colCerDate", n);
                        imd.Certificates.U_CertNum = certsDataTable.GetValue("colCerCode", n);

                        imd.Certificates.U_Remarks = certsDataTable.GetValue("colRemarks", n);
                        imd.Certificates.U_StatDate = certsDataTable.GetValue("colCrStDt", n) == null ? DateTime.MinValue : certsDataTable.GetValue("colCrStDt", n);

                        // A status string other than "NA", "P" or "A" leaves U_Status as it was on
                        // that line.
                        string status = certsDataTable.GetValue("colCerStat", n);
                        if (status == "NA")
                            imd.Certificates.U_Status = IngredientClasificationStatus.NA;
                        if (status == "P")
                            imd.Certificates.U_Status = IngredientClasificationStatus.Pending;
                        if (status == "A")
                            imd.Certificates.U_Status = IngredientClasificationStatus.Approved;
                        // After a new line has been filled, Add is called again.
                        if (lineNum == -1)
                            imd.Certificates.Add();
                    }
                }
                // The grid is emptied after saving, so it has to be reloaded before it shows
                // certificates again.
                certsDataTable.Rows.Clear();
            }
        }

        /// <summary>
        /// Appends a row only when the last row has both a BP code and a certificate number, so at
        /// most one incomplete row waits at the end. An empty table gets no row.
        /// </summary>
        public static void AddNewCertificateLine(Form frm)
        {
            var certsDataTable = frm.DataSources.DataTables.Item("dtCerts");
            if (certsDataTable.Rows.Count > 0)
            {
                string bpCode = certsDataTable.GetValue("colBpCode", certsDataTable.Rows.Count - 1);
                string certCode = certsDataTable.GetValue("colCerCode", certsDataTable.Rows.Count - 1);
                if (!string.IsNullOrEmpty(bpCode) && !string.IsNullOrEmpty(certCode))
                {
                    certsDataTable.Rows.Add();
                }
            }
        }

        /// <summary>
        /// Empties the grid table; the document's certificates are left untouched.
        /// </summary>
        public static void ClearCertificates(Form frm)
        {
            var certs = frm.DataSources.DataTables.Item("dtCerts");
            certs.Rows.Clear();
        }

        /// <summary>
        /// Row is the zero-based data table row; only the attachment column of that row changes.
        /// </summary>
        public static void SetCertificateAttachmentPath(Form frm, int row, string path)
        {
            var certs = frm.DataSources.DataTables.Item("dtCerts");
            certs.SetValue("colCerAtt", row, path);
        }
    }
}
