/*
 * Saves and deletes inspection finding records, and removes class rows from a form's data table.
 * DeleteData and SaveData go through a list of FindingEntry items in order and create one finding
 * document per entry through the factory. They stop at the first failure and return a translated
 * message; an empty string means every entry went through. SaveData adds entries that have no
 * OriginalCode and updates those that have one, writing the class lines again from the entry each
 * time. DeleteClassData works only on the form's "AllClasses" data table.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Finding;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    internal partial class FindingManager
    {
        /// <summary>
        /// Entries with an empty Code are skipped. Deletions already made for earlier entries
        /// remain when a later entry fails, because each record is deleted on its own.
        /// </summary>
        public static string DeleteData(List<FindingEntry> entries)
        {
            foreach (var item in entries)
            {
                if (!string.IsNullOrEmpty(item.Code))
                {
                    IFinding document = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionFinding);
                    // A nonzero GetByKey result means the record could not be loaded, so neither
                    // this entry nor any later one is deleted.
                    if (document.GetByKey(item.Code) != 0)
                        return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeLoadedError", item.Code);

                    if (document.Delete() != 0)
                        return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeDeletedError", item.Code);
                }
            }

            return "";
        }


        public static void DeleteClassData(SAPbouiCOM.Form form, string guid)
        {
            var source = form.DataSources;
            var tables = source.DataTables;
            var table = tables.Item("AllClasses");
            var rows = table.Rows;
            try
            {
                // Walks backwards so that removing row i does not shift the rows still to visit;
                // with rows 0 to 3 and matches at 1 and 2, row 2 goes first, then row 1, leaving
                // the old rows 0 and 3.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    // Every row whose Guid column equals the given guid is removed, not only the
                    // first.
                    var val = table.GetValue("Guid", i).ToString();
                    if (val == guid)
                    {
                        rows.Remove(i);
                    }
                }

            }
            finally
            {
                // Releases the COM wrappers in reverse order of acquisition, even when a removal
                // throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }




        /// <summary>
        /// Returns "" when all entries with a Code were saved, or else the message for the first
        /// failure; records saved for earlier entries remain.
        /// </summary>
        public static string SaveData(List<FindingEntry> entries)
        {
            foreach (var item in entries)
            {
                if (!string.IsNullOrEmpty(item.Code))
                {
                    // An empty OriginalCode marks the entry as new, so it is added; otherwise the
                    // stored record keyed by OriginalCode is loaded and updated.
                    if (string.IsNullOrEmpty(item.OriginalCode))
                    {
                        IFinding document = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionFinding);
                        try
                        {
                            document.Code = item.Code;
                            document.Name = item.Code;
                            document.U_Description = item.Description;
                            document.U_General = item.General ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            // Class lines are written only for findings that are not general.
                            if (!item.General)
                            {
                                foreach (var subitem in item.Classes)
                                {
                                    // Fills the collection's last line and then calls Add before
                                    // the next class is written.
                                    document.Classes.SetCurrentLine(document.Classes.Count - 1);
                                    document.Classes.U_ClassCode = subitem.ClassCode;
                                    document.Classes.U_CategoryCode = subitem.CategoryCode;
                                    document.Classes.Add();
                                }
                            }

                            if (document.Add() != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeAddedError", item.Code);
                        }
                        catch (Exception ex)
                        {
                            // Exceptions come back as a message holding ex.Message and the code,
                            // so callers only ever get a string.
                            return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeAddedException", ex.Message, item.Code);
                        }
                    }
                    else
                    {
                        IFinding document = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionFinding);
                        try
                        {
                            if (document.GetByKey(item.OriginalCode) != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeLoadedError", item.OriginalCode);

                            // The key cannot be renamed: a Code that differs from OriginalCode
                            // returns an error before any field is changed.
                            if (item.Code != item.OriginalCode)
                                return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_CodeCannotBeChangedError", item.Code, item.OriginalCode);

                            document.Code = item.Code;
                            document.Name = item.Code;
                            document.U_Description = item.Description;
                            document.U_General = item.General ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            // Deletes every existing class line, starting from the end so
                            // positions stay valid, so the saved lines match item.Classes exactly;
                            // a general finding ends up with none.
                            for (int i = document.Classes.Count - 1; i >= 0; i--)
                            {
                                document.Classes.DelRowAtPos(i);
                            }

                            if (!item.General)
                            {
                                foreach (var subitem in item.Classes)
                                {
                                    document.Classes.SetCurrentLine(document.Classes.Count - 1);
                                    document.Classes.U_ClassCode = subitem.ClassCode;
                                    document.Classes.U_CategoryCode = subitem.CategoryCode;
                                    document.Classes.Add();
                                }
                            }


                            // A nonzero Update result stops the loop, and later entries are not
                            // saved.
                            if (document.Update() != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeUpdatedError", item.Code);
                        }
                        catch (Exception ex)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_InspectionFinding_DataCouldNotBeUpdatedException", ex.Message, item.Code);
                        }
                    }
                }
            }

            return "";
        }
    }
}
