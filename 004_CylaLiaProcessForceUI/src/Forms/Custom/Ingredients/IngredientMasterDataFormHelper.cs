/*
 * Moves an ingredient's certificates between the ingredient master data document and the form's
 * "dtCerts" data table, one classification at a time. LoadCertificatesForSelectedLines builds the
 * document from the form and fills the table with the certificates of the selected classification.
 * It then adds a trailing row marked with line number -1 for a new entry. The user edits that
 * table, and SaveCertificates merges the rows back into the document's certificate lines before
 * writing the document to the form. The "dtCerts" table is the state these methods share, and the
 * attachment path and line-adding helpers act on it directly.
 */
using System;
using CylaLia.Core.Forms;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Base;
using CylaLia.ProcessForce.UI.Reporting;
using System.Drawing.Printing;
using CylaLia.ProcessForce.API.Documents;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    class IngredientMasterDataFormHelper
    {

        /// <summary>
        /// Rebuilds the "dtCerts" table for the classification at classificationSelectedLine. The
        /// table stays empty when that classification has no class code.
        /// </summary>
        [Log]
        internal static void LoadCertificatesForSelectedLines(SAPbouiCOM.Form frm, int classificationSelectedLine)
        {
            try
            {
                // Freezing stops the form from redrawing while rows are cleared and added, and the
                // finally block unfreezes it even when an exception is rethrown.
                frm.Freeze(true);

                var imd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForceIngredient) as IIngredientMasterData;
                imd.LoadFromForm(frm);

                // Makes the chosen classification current, so that U_ClassCode below is read from
                // that line.
                imd.Classifications.SetCurrentLine(classificationSelectedLine);

                var dtCerts = frm.DataSources.DataTables.Item("dtCerts");
                // Rows are cleared first, so switching classification never leaves rows from the
                // previous one in the table.
                dtCerts.Rows.Clear();

                if (!string.IsNullOrEmpty(imd.Classifications.U_ClassCode))
                {
                    foreach (var cer in imd.Certificates.Where(cer => cer.U_ClassCode == imd.Classifications.U_ClassCode))
                    {
                        if (!string.IsNullOrEmpty(cer.U_ClassCode))
                        {
                            dtCerts.Rows.Add();
                            var row = dtCerts.Rows.Count - 1;
                            dtCerts.SetValue("U_LineNum", row, imd.Certificates.U_LineNum);
                            dtCerts.SetValue("U_ClassCode", row, imd.Certificates.U_ClassCode);
                            dtCerts.SetValue("U_BPCode", row, imd.Certificates.U_BPCode);
                            dtCerts.SetValue("colBpName", row, imd.Certificates.BusinessPartnerName);
                            dtCerts.SetValue("U_Attachment", row, imd.Certificates.U_Attachment);
                            dtCerts.SetValue("U_CertNum", row, imd.Certificates.U_CertNum);
                            dtCerts.SetValue("U_CertDate", row, imd.Certificates.U_CertDate);
                            // Status codes map as Approved to "A" and Pending to "P". Any other
                            // status shows as "NA", and SaveCertificates reads these three codes
                            // back.
                            string val = "NA";
                            if (imd.Certificates.U_Status == IngredientClasificationStatus.Approved)
                            {
                                val = "A";
                            }
                            if (imd.Certificates.U_Status == IngredientClasificationStatus.Pending)
                            {
                                val = "P";
                            }
                            dtCerts.SetValue("U_Status", row, val);
                            dtCerts.SetValue("U_StatDate", row, imd.Certificates.U_StatDate);
                            dtCerts.SetValue("U_Remarks", row, imd.Certificates.U_Remarks);
                        }
                    }

                    // The extra row has line number -1, which SaveCertificates treats as a
                    // certificate that is not yet in the document. It carries the class code so
                    // that row 0 still holds it when the table has no other rows.
                    dtCerts.Rows.Add();
                    var lastRow = dtCerts.Rows.Count - 1;
                    dtCerts.SetValue("U_LineNum", lastRow, -1);
                    dtCerts.SetValue("U_ClassCode", lastRow, imd.Classifications.U_ClassCode);
                    dtCerts.SetValue("U_Status", lastRow, "NA");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the edited "dtCerts" rows back into the document's certificate lines, then
        /// reloads the form from the document. Nothing happens when the table is empty.
        /// </summary>
        [Log]
        internal static void SaveCertificates(SAPbouiCOM.Form frm)
        {
            try
            {
                var imd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForceIngredient) as IIngredientMasterData;
                frm.Freeze(true);
                imd.LoadFromForm(frm);

                var dtCerts = frm.DataSources.DataTables.Item("dtCerts");

                if (dtCerts.Rows.Count > 0)
                {
                    // Every row is taken to belong to the classification in row 0, and that class
                    // code is stamped onto each line that is saved.
                    string classCode = dtCerts.GetValue("U_ClassCode", 0).ToString();

                    var existingLineNums = new List<int>();

                    for (int i = 0; i < dtCerts.Rows.Count; i++)
                    {
                        existingLineNums.Add(dtCerts.GetValue("U_LineNum", i));
                    }

                    if (imd.Certificates.Where(cer => !existingLineNums.Contains(cer.U_LineNum)).Count() > 0)
                    {
                        // The loop runs backwards so that deleting at position i does not shift
                        // the lines that are still to be visited.
                        for (var i = imd.Certificates.Count - 1; i >= 0; i--)
                        {
                            imd.Certificates.SetCurrentLine(i);
                            if (imd.Certificates.U_ClassCode == classCode)
                            {
                                if (!existingLineNums.Contains(imd.Certificates.U_LineNum))
                                {
                                    imd.Certificates.DelRowAtPos(i);
                                }
                            }
                        }
                    }

                    for (var i = 0; i < dtCerts.Rows.Count; i++)
                    {
                        string bpCode = dtCerts.GetValue("U_BPCode", i);
                        string certNum = dtCerts.GetValue("U_CertNum", i);

                        // Rows without both a business partner code and a certificate number are
                        // skipped, so a blank trailing row adds nothing.
                        if (!string.IsNullOrEmpty(bpCode) && !string.IsNullOrEmpty(certNum))
                        {
                            int lineNum = dtCerts.GetValue("U_LineNum", i);
                            // For a new row, the last document line is reused when its class code
                            // is empty. A line is added only when the last line is already in use.
                            if (lineNum == -1)
                            {
                                imd.Certificates.SetCurrentLine(imd.Certificates.Count - 1);
                                if (!string.IsNullOrEmpty(imd.Certificates.U_ClassCode))
                                {
                                    imd.Certificates.Add();
                                }
                            }
                            else
                            {
                                // Makes the document line with the matching line number current,
                                // so the assignments below update it.
                                for (int j = 0; j < imd.Certificates.Count; j++)
                                {
                                    imd.Certificates.SetCurrentLine(j);
                                    if (imd.Certificates.U_LineNum == lineNum)
                                    {
                                        break;
                                    }
                                }
                            }

                            imd.Certificates.U_ClassCode = classCode;
                            imd.Certificates.U_Attachment = dtCerts.GetValue("U_Attachment", i);
                            imd.Certificates.U_BPCode = dtCerts.GetValue("U_BPCode", i);
                            // A null date from the table is stored as DateTime.MinValue.
                            imd.Certificates.U_CertDate = dtCerts.GetValue("U_CertDate", i) == null ? DateTime.MinValue : dtCerts.GetValue("U_CertDate", i);
                            imd.Certificates.U_CertNum = dtCerts.GetValue("U_CertNum", i);
                            imd.Certificates.U_Remarks = dtCerts.GetValue("U_Remarks", i);
                            imd.Certificates.U_StatDate = dtCerts.GetValue("U_StatDate", i) == null ? DateTime.MinValue : dtCerts.GetValue("U_StatDate", i);
                            // Any status string other than "NA", "P" or "A" leaves the line's
                            // existing status unchanged.
                            string stat = dtCerts.GetValue("U_Status", i);
                            if (stat == "NA")
                            {
                                imd.Certificates.U_Status = IngredientClasificationStatus.NotSet;
                            }
                            if (stat == "P")
                            {
                                imd.Certificates.U_Status = IngredientClasificationStatus.Pending;
                            }
                            if (stat == "A")
                            {
                                imd.Certificates.U_Status = IngredientClasificationStatus.Approved;
                            }

                            // After a new row is filled, Add is called again. The following -1 row
                            // then finds a last line with an empty class code and fills that line.
                            if (lineNum == -1)
                            {
                                imd.Certificates.Add();
                            }
                        }
                    }

                    // The table is cleared before LoadToForm writes the updated document back to
                    // the form.
                    dtCerts.Rows.Clear();
                    imd.LoadToForm(frm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Appends a blank row only when the last row has both a business partner code and a
        /// certificate number, so at most one incomplete row sits at the end. Nothing is added to
        /// an empty table.
        /// </summary>
        [Log]
        public static void AddNewCertificateLine(SAPbouiCOM.Form frm)
        {
            try
            {
                var dtCerts = frm.DataSources.DataTables.Item("dtCerts");

                if (dtCerts.Rows.Count > 0)
                {
                    string bpCode = dtCerts.GetValue("U_BPCode", dtCerts.Rows.Count - 1);
                    string certNum = dtCerts.GetValue("U_CertNum", dtCerts.Rows.Count - 1);
                    if (!string.IsNullOrEmpty(bpCode) && !string.IsNullOrEmpty(certNum))
                    {
                        dtCerts.Rows.Add();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes every row from "dtCerts" without touching the document's certificate lines.
        /// </summary>
        [Log]
        public static void ClearCertificates(SAPbouiCOM.Form frm)
        {
            try
            {
                var dtCerts = frm.DataSources.DataTables.Item("dtCerts");
                dtCerts.Rows.Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the attachment path in the given table row.
        /// </summary>
        [Log]
        public static void SetCertificateAttachmentPath(SAPbouiCOM.Form form, int row, string path)
        {
            try
            {
                var dtCerts = form.DataSources.DataTables.Item("dtCerts");
                dtCerts.SetValue("U_Attachment", row, path);

                // Changing a data table value does not by itself put the form in update mode. The
                // form is switched from OK mode so the change can be saved, and other modes are
                // left as they are.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
