/*---------------------------------------------------------------------------*/
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ChooseFromListConfig;
using System;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    /// <summary>
    /// HandleEvent below also accepts only events whose FormTypeEx is "9999", so OnFormLoadAfter
    /// runs for that form type alone.
    /// </summary>
    [EnableEvent("9999")]
    public class ChooseFromListEventHandler : ApplicationItemEvent
    {
        public ChooseFromListEventHandler()
        {
        }

        /// <summary>
        /// Three independent try blocks run in order: translate the title and column captions, hide
        /// the Code column, then apply configured column visibility. A failure in one is registered
        /// without stopping the next. The configured visibility runs last, so it can show the Code
        /// column again after the second block hid it.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The cast uses as, so if item "7" is not a Matrix, matrix is null and each later
            // block throws inside its own try and is only registered.
            SAPbouiCOM.Matrix matrix = form.Items.Item("7").Specific as SAPbouiCOM.Matrix;

            // The title is captured before translation because the later steps look for the
            // untranslated DORBEFEN marker and table name.
            string currentTitle = form.Title;

            try
            {
                // Only the first word that starts with neither marker word is used. For title "A
                // B", where A matches neither marker, the keys looked up are "A_CFL" and
                // "A_CFL_<column UniqueID>", and B is never examined.
                foreach (var word in form.Title.Split(' '))
                {
                    if (!word.StartsWith(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CFL_1stWord")) &&
                        !word.StartsWith(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CFL_2ndWord")))
                    {
                        string translatedTitle = CylaLia.Core.Translations.Translation.GetTranslatedCFLMessage($"{word}_CFL");
                        // A lookup result that starts with "Translation with id", or is empty,
                        // counts as missing and leaves the title unchanged. Replace swaps every
                        // occurrence of the word in the title, including occurrences inside longer
                        // words.
                        if ((!translatedTitle.StartsWith("Translation with id")) && (!string.IsNullOrEmpty(translatedTitle)))
                            form.Title = form.Title.Replace(word, translatedTitle);
                        // Column captions are looked up even when the title translation was
                        // missing, and each column keeps its caption when its key has no
                        // translation.
                        foreach (SAPbouiCOM.Column col in matrix.Columns)
                        {
                            string columnTitle = CylaLia.Core.Translations.Translation.GetTranslatedCFLMessage($"{word}_CFL_{col.UniqueID}");
                            if ((!columnTitle.StartsWith("Translation with id")) && (!string.IsNullOrEmpty(columnTitle)))
                                col.TitleObject.Caption = columnTitle;
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("The title of CFL form could not be translated.", true, e);
            }

            try
            {
                // The Code column is hidden only for lists whose title carried a DORBEFEN marker.
                if (currentTitle.Contains("DORBEFEN"))
                {
                    foreach (SAPbouiCOM.Column col in matrix.Columns)
                    {
                        // The comparison is exact and case-sensitive, so a column with UniqueID
                        // "code" stays visible.
                        if (col.UniqueID == "Code")
                            col.Visible = false;
                    }
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("The Code column could not be collapsed on the CFL form.", true, e);
            }

            try
            {
                // Entries are tuples: Item1 is the table name matched against the title word,
                // Item2 is a column UniqueID, and Item3 is the visibility value assigned to the
                // column.
                var columnConfig = ChooseFromListColumnsConfiguration.GetColumnsConfiguration();
                // When the title has no DORBEFEN_ or CT_PC_ word, this is empty, and only entries
                // whose Item1 is empty are selected.
                var titleTableName = GetTitleTableName(currentTitle);
                var columnsConfigToConsider = columnConfig.FindAll(t => t.Item1.Equals(titleTableName));
                if (columnsConfigToConsider.Count > 0)
                {
                    foreach (SAPbouiCOM.Column col in matrix.Columns)
                    {
                        // Find returns the first entry for the column, so later duplicates for the
                        // same table and column are ignored, and columns without an entry keep
                        // their current visibility.
                        var columnConfiguration = columnsConfigToConsider.Find(c => c.Item2.Equals(col.UniqueID));
                        if (columnConfiguration != null)
                            col.Visible = columnConfiguration.Item3;
                    }
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("The column could not be configured on the CFL form.", true, e);
            }
            finally
            {
                // This finally belongs only to the third try, and the matrix is released before
                // the form that owns it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "9999";
        }

        private string GetTitleTableName(string formTitle)
        {
            // Returns the first word starting with DORBEFEN_ or CT_PC_, or an empty string when none
            // does.
            foreach (var word in formTitle.Split(' '))
            {
                // For title "List DORBEFEN_Items" this returns "DORBEFEN_Items". The prefix check
                // is case-sensitive.
                if (word.StartsWith("DORBEFEN_") || word.StartsWith("CT_PC_"))
                {
                    return word;
                }
            }
            return string.Empty;
        }
    }
}
/*---------------------------------------------------------------------------*/
