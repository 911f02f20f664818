/*
 * Loads finding rows from the database and merges them into one FindingEntry per distinct Code,
 * with one ClassEntry for each row. Rows that repeat a code add their class to the entry built for
 * that code. Each class copies its entry's Guid, which links the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    partial class FindingManager
    {
        public static List<FindingEntry> GetDatabaseData()
        {
            var result = new List<FindingEntry>(1);
            // Holds every Code that already has an entry, so a repeated code takes the merge
            // branch instead of creating a new entry.
            var codes = new List<string>(1);
            
            var queryManager = new QueryManager
            {
                CommandText = Queries.GetFindingsData
            };
            using (var data = queryManager.Execute(""))
            {
                int count = data.RecordCount;
                // With no rows, the method returns the empty list.
                if (count == 0)
                    return result;
                
                for (int i = 0; i < count; i++)
                {
                    var code = data.Fields.Item("Code").Value.ToString();
                    // For example, rows (A, X), (A, Y) and (B, Z) give two entries: A with classes
                    // X and Y, and B with class Z.
                    if (codes.Contains(code))
                    {
                        var finding = result.Where(x => x.Code == code).FirstOrDefault();
                        if (finding != null)
                        {
                            var classEntry = new ClassEntry();
                            classEntry.ClassCode = data.Fields.Item("U_ClassCode").Value;
                            classEntry.CategoryCode = data.Fields.Item("U_CategoryCode").Value;
                            classEntry.Guid = finding.Guid;
                            finding.Classes.Add(classEntry);
                        }
                    }
                    else
                    {
                        codes.Add(code);
                        var findingEntry = new FindingEntry();
                        findingEntry.Code = code;
                        findingEntry.Description = data.Fields.Item("U_Description").Value;
                        findingEntry.General = data.Fields.Item("U_General").Value == "Y";
                        findingEntry.OriginalCode = code;
                        // The Guid is generated on every load, so the same finding gets a
                        // different Guid on each call.
                        findingEntry.Guid = Guid.NewGuid().ToString();
                        var classEntry = new ClassEntry();
                        classEntry.ClassCode = data.Fields.Item("U_ClassCode").Value;
                        classEntry.CategoryCode = data.Fields.Item("U_CategoryCode").Value;
                        classEntry.Guid = findingEntry.Guid;
                        findingEntry.Classes.Add(classEntry);
                        result.Add(findingEntry);
                    }
                    // Advances the record set; without this step, the loop would read the first
                    // row count times.
                    data.MoveNext();
                }
                
            };
            

            return result;
        }
    }
}
