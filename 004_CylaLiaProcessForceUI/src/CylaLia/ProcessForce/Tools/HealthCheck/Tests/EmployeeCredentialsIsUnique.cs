/*
 * Finds pairs of employees who share a login, barcode or RFID UID and reports them as a
 * health-check warning. A self-join over the employee table returns every candidate pair once.
 * Each row is then checked in C# to decide which credential actually matches, and each real clash
 * is collected as a name, name and credential label. The check fails with the list plus a
 * translated hint if anything was collected, and passes otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class EmployeeCredentialsIsUnique : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            // A new result is built on every run, typed as a warning so a clash is reported as a
            // warning rather than an error.
            TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_EmplUniqueTest"), TestType.Warning);

            var queryManager = new QueryManager();
            // The condition t0.empID > t1.empID keeps one row per unordered pair and drops
            // self-matches. For example, employees 3 and 7 sharing a barcode give one row with t0
            // = 7 and t1 = 3. UPPER makes all three comparisons case-insensitive.
            queryManager.CommandText = @"SELECT DISTINCT
								t0.""firstName"" ""firstEmplFirstName"", t0.""lastName"" ""firstEmplLastName"", t0.""U_PDC_LOGIN"" ""firstEmplLogin"", t0.""U_PDC_BARCODE"" ""firstEmplBarcode"", t0.""U_PDC_RFID_UID"" ""firstEmplRFID"",
								t1.""firstName"" ""secondEmplFirstName"", t1.""lastName"" ""secondEmplLastName"", t1.""U_PDC_LOGIN"" ""secondEmplLogin"", t1.""U_PDC_BARCODE"" ""secondEmplBarcode"", t1.""U_PDC_RFID_UID"" ""secondEmplRFID""
								FROM
										""OHEM"" t0
								INNER JOIN OHEM t1 on UPPER(t0.""U_PDC_LOGIN"") = UPPER(t1.""U_PDC_LOGIN"") OR UPPER(t0.""U_PDC_BARCODE"") = UPPER(t1.""U_PDC_BARCODE"") OR UPPER(t0.""U_PDC_RFID_UID"") = UPPER(t1.""U_PDC_RFID_UID"")
								WHERE
									t0.""empID"" > t1.""empID""";
            var list = new List<Tuple<string, string, string>>();

            using (var recordSet = queryManager.Execute(string.Empty))
            {
                // Rows are read by count, and MoveNext at the end of the body advances the cursor.
                // Without it, the same row would be read on every pass.
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    string firstEmplNameWithSurname = (recordSet.Fields.Item("firstEmplFirstName").Value.ToString() + " " + recordSet.Fields.Item("firstEmplLastName").Value.ToString());
                    string secondEmplNameWithSurname = (recordSet.Fields.Item("secondEmplFirstName").Value.ToString() + " " + recordSet.Fields.Item("secondEmplLastName").Value.ToString());
                    Tuple<string, string, string> returnedTuple = null;
                    // Credentials are tested in the order login, barcode, RFID, and the first
                    // match wins. A pair sharing both login and barcode is therefore listed only
                    // as "Login". Empty values can satisfy the SQL join, but they are not counted
                    // as a clash.
                    if (!string.IsNullOrEmpty(recordSet.Fields.Item("firstEmplLogin").Value.ToString()) && string.Equals(recordSet.Fields.Item("firstEmplLogin").Value.ToString(), recordSet.Fields.Item("secondEmplLogin").Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        returnedTuple = new Tuple<string, string, string>(firstEmplNameWithSurname, secondEmplNameWithSurname, "Login");
                    }
                    else if (!string.IsNullOrEmpty(recordSet.Fields.Item("firstEmplBarcode").Value.ToString()) && string.Equals(recordSet.Fields.Item("firstEmplBarcode").Value.ToString(), recordSet.Fields.Item("secondEmplBarcode").Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        returnedTuple = new Tuple<string, string, string>(firstEmplNameWithSurname, secondEmplNameWithSurname, "Barcode");
                    }
                    else if (!string.IsNullOrEmpty(recordSet.Fields.Item("firstEmplRFID").Value.ToString()) && string.Equals(recordSet.Fields.Item("firstEmplRFID").Value.ToString(), recordSet.Fields.Item("secondEmplRFID").Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        returnedTuple = new Tuple<string, string, string>(firstEmplNameWithSurname, secondEmplNameWithSurname, "RFID UID");
                    }
                    else
                    {
                        // Rows where every matching credential is empty are not a clash and are
                        // skipped.
                        returnedTuple = null;
                    }

                    if (returnedTuple != null)
                        list.Add(returnedTuple);
                    recordSet.MoveNext();
                }
            }

            // Any listed pair fails the test. The warning lists one line per pair as "first, second
            // - credential".
            if (list.Count > 0)
            {
                TestData.Passed = false;
                // All pairs go into a single newline-joined entry, followed by a separate
                // translated instruction entry.
                TestData.AdditionalInformation.Add(string.Join("\n", list.Select(p => p.Item1 + ", " + p.Item2 + " - " + p.Item3)));
                TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_EmplSetUniqueCredentials"));
            }
            else
            {
                TestData.Passed = true;
            }
            return TestData;
        }
    }
}
