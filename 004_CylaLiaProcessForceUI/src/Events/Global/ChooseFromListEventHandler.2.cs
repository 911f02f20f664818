/*
 * Runs when a Choose From List form (type "9999") finishes loading and adjusts its matrix in three
 * independent steps. First it translates the title and column captions. Next it hides the Code
 * column on DORBEFEN tables. Last it applies per-table column visibility from the configuration
 * list. Each step has its own try block, so a failure is registered and the later steps still run.
 * The matrix and form COM objects are released only once all three steps have finished.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent("9999")]
    public class ChooseFromListEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns the first title word with a DORBEFEN_ or CT_PC_ prefix, or an empty string when
        /// none matches, which then matches no column configuration.
        /// </summary>
        private string GetTitleTableName(string formTitle)
        {
            var titleWords = formTitle.Split(' ');
            foreach (var word in titleWords)
            {
                if (word.StartsWith("DORBEFEN_") || word.StartsWith("CT_PC_"))
                {
                    return word;
                }
            }
            return string.Empty;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // Item "7" is the list matrix; if it is not a Matrix, the cast gives null and each
            // block below fails into its catch.
            var cflMatrix = currentForm.Items.Item("7").Specific as Matrix;
            // Kept before translation changes the title, so the DORBEFEN checks below still see the
            // untranslated table name.
            var formTitle = currentForm.Title;
            try
            {
                // Only the first title word that doesn't start with one of the two translated lead
                // words is used, because the break below ends the loop after that word whether or
                // not a translation was found.
                var titleWords = currentForm.Title.Split(' ');
                foreach (string word in titleWords)
                {
                    if (word.StartsWith(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CFL_1stWord"))
                        || word.StartsWith(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CFL_2ndWord")))
                    {
                        continue;
                    }
                    // For a word X, the title key is "X_CFL" and each column key is "X_CFL_" plus
                    // the column UID, for example "X_CFL_Code".
                    string translatedHeader = Core.Translations.Translation.GetTranslatedCFLMessage($"{word}_CFL");
                    // A result starting with "Translation with id" is treated as a missing
                    // translation, so the title is left unchanged.
                    if (!translatedHeader.StartsWith("Translation with id") && !String.IsNullOrEmpty(translatedHeader))
                    {
                        currentForm.Title = currentForm.Title.Replace(word, translatedHeader);
                    }
                    foreach (Column col in cflMatrix.Columns)
                    {
                        string translatedColumn = Core.Translations.Translation.GetTranslatedCFLMessage($"{word}_CFL_{col.UniqueID}");
                        if (!translatedColumn.StartsWith("Translation with id") && !String.IsNullOrEmpty(translatedColumn))
                        {
                            col.TitleObject.Caption = translatedColumn;
                        }
                    }
                    break;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError("The title of CFL form could not be translated.", true, ex);
            }

            try
            {
                // This checks the saved untranslated title, because the live title may now hold
                // translated text without the table name.
                if (formTitle.Contains("DORBEFEN"))
                {
                    foreach (Column col in cflMatrix.Columns)
                    {
                        if (col.UniqueID == "Code")
                            col.Visible = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError("The Code column could not be collapsed on the CFL form.", true, ex);
            }

            try
            {
                List<Tuple<string, string, bool>> configurations = ChooseFromListConfig.ChooseFromListColumnsConfiguration.GetColumnsConfiguration();
                string titleTableName = GetTitleTableName(formTitle);
                // Each tuple holds a table name, a column UID and a visibility flag; only tuples
                // for this form's table are kept.
                List <Tuple<string, string, bool>> columnsConfigList = configurations.FindAll(t => t.Item1.Equals(titleTableName));
                if (columnsConfigList.Count > 0)
                {
                    foreach (Column col in cflMatrix.Columns)
                    {
                        // Find returns the first tuple for the column, so later duplicates are
                        // ignored. Columns with no tuple keep their current visibility. Because
                        // this step runs after the Code hiding, a tuple can make Code visible
                        // again.
                        Tuple<string, string, bool> colConfig = columnsConfigList.Find(c=> c.Item2.Equals(col.UniqueID));
                        if(colConfig != null)
                        {
                            col.Visible = colConfig.Item3;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError("The column could not be configured on the CFL form.", true, ex);
            }
            finally
            {
                // This finally belongs to the last try only, so the release happens after all
                // three steps, even when configuration fails.
                Memory.ReleaseComObject(cflMatrix);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only CFL forms are handled; all other item events are declined.
            return itemEvent.FormTypeEx == "9999";
        }
    }
}
