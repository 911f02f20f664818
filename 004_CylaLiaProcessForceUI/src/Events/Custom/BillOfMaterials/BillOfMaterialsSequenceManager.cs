using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    /// <summary>
    /// BillOfMaterial sequence replacer for matrices
    /// </summary>
    class BillOfMaterialsSequenceManager
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public BillOfMaterialsSequenceManager()
        {
        }

        #endregion

        #region Private variables

        /// <summary>
        /// Previous sequence numbers.
        /// <para>Key: Form Unique ID</para>
        /// <para>Value: Sequence numbers by matrix and line number</para>
        /// </summary>
        private static Dictionary<string, Dictionary<string, Dictionary<int, int>>> PreviousSequenceNumbers = new Dictionary<string, Dictionary<string, Dictionary<int, int>>>(1);

        #endregion

        #region Members

        /// <summary>
        /// Replaces (LineId) with real Sequence.
        /// </summary>
        /// <param name="formId">BOM form Id</param>
        /// <param name="udo">Current BOM</param>
        /// <param name="matrixId">Matrix to process</param>
        /// <param name="rowNo">Row to replace</param>
        /// <returns>Status</returns>
        internal static bool ReplaceSequenceNo(string formId, IBillOfMaterial udo, string matrixId, int rowNo)
        {
            try
            {
                // -1 stays when the section name is not one of the four handled ones or the row
                // index is past the end of the section. Either way the call returns false.
                int lineNo = -1;
                if (matrixId == "Items")
                {
                    if (rowNo < udo.Items.Count)
                    {
                        // This moves the section's current line. Callers reading udo.Items
                        // afterwards see this row or the matched row, not the one they had before.
                        udo.Items.SetCurrentLine(rowNo);
                        lineNo = udo.Items.U_LineNum;
                    }
                }
                else if (matrixId == "CoProducts")
                {
                    if (rowNo < udo.CoProducts.Count)
                    {
                        udo.CoProducts.SetCurrentLine(rowNo);
                        lineNo = udo.CoProducts.U_LineNum;
                    }
                }
                else if (matrixId == "Scraps")
                {
                    if (rowNo < udo.Scraps.Count)
                    {
                        udo.Scraps.SetCurrentLine(rowNo);
                        lineNo = udo.Scraps.U_LineNum;
                    }
                }
                else if (matrixId == "Phantoms")
                {
                    if (rowNo < udo.Phantoms.Count)
                    {
                        udo.Phantoms.SetCurrentLine(rowNo);
                        lineNo = udo.Phantoms.U_LineNum;
                    }
                }

                if (lineNo == -1)
                {
                    return false;
                }

                // check if the matrix was filled in
                if (!PreviousSequenceNumbers.ContainsKey(formId) || !PreviousSequenceNumbers[formId].ContainsKey(matrixId) || !PreviousSequenceNumbers[formId][matrixId].ContainsKey(lineNo) || PreviousSequenceNumbers[formId][matrixId][lineNo] == -1)
                {
                    // Nothing is rewritten unless StoreSequenceNumbers has run for this form and
                    // recorded this line with a sequence other than -1. Without an old number
                    // there is nothing to search for in the formulas.
                    return false;
                }

                // get the previous sequence number
                int previousSequenceNumber = PreviousSequenceNumbers[formId][matrixId][lineNo];

                // find the sequence number of the row which is changed (the one which was changed)
                int changedSequenceNumber = -1;

                // The old and the new number trade places in one pass, so the references to a line
                // that held the new number keep apart from those of this line: an exchange of two
                // lines' numbers, one line at a time, leaves each reference on its own line.
                Func<string, string> exchangeReferences = formula => formula.Replace(string.Format("({0})", previousSequenceNumber), "\0").Replace(string.Format("({0})", changedSequenceNumber), string.Format("({0})", previousSequenceNumber)).Replace("\0", string.Format("({0})", changedSequenceNumber));
                if (matrixId == "Items")
                {
                    int count = udo.Items.Count;
                    // Rows are matched by U_LineNum, not by position, because the stored map is
                    // keyed by line number. The first matching row supplies the new sequence.
                    for (int index = 0; index < count; index++)
                    {
                        udo.Items.SetCurrentLine(index);

                        if (udo.Items.U_LineNum == lineNo)
                        {
                            changedSequenceNumber = udo.Items.U_Sequence;
                            break;
                        }
                    }

                    // No row carries the line number any more, so there is no new sequence to put
                    // into the formulas, and nothing is changed.
                    if (changedSequenceNumber == -1)
                    {
                        return false;
                    }

                    // iterate through the matrix to change all formulas
                    for (int index = 0; index < count; index++)
                    {
                        udo.Items.SetCurrentLine(index);

                        // Every row's formula is rewritten, including the changed row's own. If
                        // the line moved from sequence 10 to 20, each "(10)" becomes "(20)" and
                        // each "(20)" becomes "(10)". Only the parenthesised form is matched, so a
                        // bare 10 elsewhere in a formula is left as it is.
                        udo.Items.U_Formula = exchangeReferences(udo.Items.U_Formula);
                    }
                }
                else if (matrixId == "CoProducts")
                {
                    int count = udo.CoProducts.Count;
                    for (int index = 0; index < count; index++)
                    {
                        udo.CoProducts.SetCurrentLine(index);

                        if (udo.CoProducts.U_LineNum == lineNo)
                        {
                            changedSequenceNumber = udo.CoProducts.U_Sequence;
                            break;
                        }
                    }

                    if (changedSequenceNumber == -1)
                    {
                        return false;
                    }

                    // iterate through the matrix to change all formulas
                    for (int index = 0; index < count; index++)
                    {
                        udo.CoProducts.SetCurrentLine(index);

                        udo.CoProducts.U_Formula = exchangeReferences(udo.CoProducts.U_Formula);
                    }
                }
                else if (matrixId == "Scraps")
                {
                    int count = udo.Scraps.Count;
                    for (int index = 0; index < count; index++)
                    {
                        udo.Scraps.SetCurrentLine(index);

                        if (udo.Scraps.U_LineNum == lineNo)
                        {
                            changedSequenceNumber = udo.Scraps.U_Sequence;
                            break;
                        }
                    }

                    if (changedSequenceNumber == -1)
                    {
                        return false;
                    }

                    // iterate through the matrix to change all formulas
                    for (int index = 0; index < count; index++)
                    {
                        udo.Scraps.SetCurrentLine(index);
                        
                        udo.Scraps.U_Formula = exchangeReferences(udo.Scraps.U_Formula);
                    }
                }
                else if (matrixId == "Phantoms")
                {
                    int count = udo.Phantoms.Count;
                    for (int index = 0; index < count; index++)
                    {
                        udo.Phantoms.SetCurrentLine(index);

                        if (udo.Phantoms.U_LineNum == lineNo)
                        {
                            changedSequenceNumber = udo.Phantoms.U_Sequence;
                            break;
                        }
                    }

                    if (changedSequenceNumber == -1)
                    {
                        return false;
                    }

                    // iterate through the matrix to change all formulas
                    for (int index = 0; index < count; index++)
                    {
                        udo.Phantoms.SetCurrentLine(index);

                        udo.Phantoms.U_Formula = exchangeReferences(udo.Phantoms.U_Formula);
                    }
                }

                if (previousSequenceNumber != -1 && changedSequenceNumber != -1)
                {
                    // A line whose references held the new number now has them under the old one.
                    foreach (int otherLineNo in PreviousSequenceNumbers[formId][matrixId].Where(p => p.Key != lineNo && p.Value == changedSequenceNumber).Select(p => p.Key).ToList())
                    {
                        PreviousSequenceNumbers[formId][matrixId][otherLineNo] = previousSequenceNumber;
                    }
                    // Saving the new number only after the formulas are rewritten means the next
                    // change to this line searches for the number the formulas now hold. So a move
                    // from 10 to 20 and then to 30 rewrites "(10)" to "(20)", then "(20)" to
                    // "(30)".
                    PreviousSequenceNumbers[formId][matrixId][lineNo] = changedSequenceNumber;
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception is reported only as false. Formulas already rewritten before the
                // failure stay rewritten, and the stored number is not updated.
                return false;
            }
        }

        /// <summary>
        /// Adds or updates the stored sequence number of a matrix line.
        /// </summary>
        /// <param name="formId">BOM form Id</param>
        /// <param name="matrixId">Matrix to process</param>
        /// <param name="lineNo">Row number</param>
        /// <param name="sequenceNo">Sequence number</param>
        internal static void AddRow(string formId, string matrixId, int lineNo, int sequenceNo)
        {
            try
            {
                // Zero or negative line and sequence numbers are never stored, so a row that has
                // not been numbered yet does not create an entry.
                if (lineNo <= 0 || sequenceNo <= 0)
                {
                    return;
                }

                // Only forms and sections already set up by StoreSequenceNumbers are updated; an
                // unknown form or section name is ignored, not added.
                if (!PreviousSequenceNumbers.ContainsKey(formId) || !PreviousSequenceNumbers[formId].ContainsKey(matrixId))
                {
                    return;
                }

                // An existing line is overwritten, so calling this again for the same line keeps
                // only the latest sequence.
                if (PreviousSequenceNumbers[formId][matrixId].ContainsKey(lineNo))
                {
                    PreviousSequenceNumbers[formId][matrixId][lineNo] = sequenceNo;
                }
                else
                {
                    PreviousSequenceNumbers[formId][matrixId].Add(lineNo, sequenceNo);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the sequence numbers of each section in the Bill Of Material, for each Form Id.
        /// </summary>
        /// <param name="formId">BOM form Id</param>
        /// <param name="udo">Current BOM</param>
        internal static void StoreSequenceNumbers(string formId, IBillOfMaterial udo)
        {
            try
            {
                // The form's entry is rebuilt from scratch each time, so lines removed from the
                // document do not keep stale numbers.
                if (PreviousSequenceNumbers.ContainsKey(formId))
                {
                    PreviousSequenceNumbers[formId].Clear();
                }
                else
                {
                    PreviousSequenceNumbers.Add(formId, new Dictionary<string, Dictionary<int, int>>(1));
                }

                // All four sections are created even when empty, so AddRow and ReplaceSequenceNo
                // find the section key for any of them.
                PreviousSequenceNumbers[formId].Add("Items", new Dictionary<int, int>(1));
                PreviousSequenceNumbers[formId].Add("CoProducts", new Dictionary<int, int>(1));
                PreviousSequenceNumbers[formId].Add("Scraps", new Dictionary<int, int>(1));
                PreviousSequenceNumbers[formId].Add("Phantoms", new Dictionary<int, int>(1));

                int count = udo.Items.Count;
                for (int index = 0; index < count; index++)
                {
                    udo.Items.SetCurrentLine(index);

                    // A repeated U_LineNum overwrites the earlier entry, so the later row's
                    // sequence is kept and the remaining rows and sections are still recorded.
                    PreviousSequenceNumbers[formId]["Items"][udo.Items.U_LineNum] = udo.Items.U_Sequence;
                }

                count = udo.CoProducts.Count;
                for (int index = 0; index < count; index++)
                {
                    udo.CoProducts.SetCurrentLine(index);

                    PreviousSequenceNumbers[formId]["CoProducts"][udo.CoProducts.U_LineNum] = udo.CoProducts.U_Sequence;
                }

                count = udo.Scraps.Count;
                for (int index = 0; index < count; index++)
                {
                    udo.Scraps.SetCurrentLine(index);

                    PreviousSequenceNumbers[formId]["Scraps"][udo.Scraps.U_LineNum] = udo.Scraps.U_Sequence;
                }

                count = udo.Phantoms.Count;
                for (int index = 0; index < count; index++)
                {
                    udo.Phantoms.SetCurrentLine(index);

                    PreviousSequenceNumbers[formId]["Phantoms"][udo.Phantoms.U_LineNum] = udo.Phantoms.U_Sequence;
                }
            }
            catch { }
            finally
            {
                // Each section's current line is left on its last row, whether or not the loops
                // above completed.
                udo.Items.SetCurrentLine(udo.Items.Count - 1);
                udo.CoProducts.SetCurrentLine(udo.CoProducts.Count - 1);
                udo.Scraps.SetCurrentLine(udo.Scraps.Count - 1);
                udo.Phantoms.SetCurrentLine(udo.Phantoms.Count - 1);
            }
        }

        #endregion
    }
}
