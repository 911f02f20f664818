/*
 * Flags manufacturing order rows in "@DORBEFEN_OMOR" whose planned start date and time falls after
 * the planned end date and time. Run picks one of two SQL texts from ConnectionHolder.DbType: one
 * for MSSQL and one for any other database type. Both build a full timestamp from a date column
 * plus a time column stored as a number without a colon. The matching rows are gathered as
 * DocEntry, DocNum and both computed timestamps. If any rows are found, the test fails and a
 * header line plus one line per order is added to AdditionalInformation.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class MorPlanStartDateLessThanEndDate: CustomHealthCheckTest
    {
        public override TestData Run()
        {
            try
            {
                this.TestData = new TestData(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MorPlanStartDateLessThanEndDate"), TestType.Error);
                QueryManager qm = new QueryManager();

                if (Core.Connection.ConnectionHolder.DbType == DatabaseType.MSSQL)
                {
                    // The inner stuff adds four leading zeros, right keeps the last four
                    // characters, and the outer stuff puts a colon after the hour. For example,
                    // 930 becomes "0000930", then "0930", then "09:30". That text is joined to the
                    // date and converted to datetime. The WHERE clause repeats the whole
                    // expression because the SELECT aliases cannot be used there.
                    qm.CommandText = "select \"DocEntry\", \"DocNum\", convert(datetime, \"U_PlannedStartDate\" + ' ' + stuff(right(stuff(\"U_PlannedStartTime\", 1, 0, '0000'),4),3,0,':')) as \"PlannedStartDateTime\",convert(datetime, \"U_PlannedEndDate\" + ' ' + stuff(right(stuff(\"U_PlannedEndTime\", 1, 0, '0000'),4),3,0,':')) as \"PlannedEndDateTime\"from \"@DORBEFEN_OMOR\" where convert(datetime, \"U_PlannedStartDate\" + ' ' + stuff(right(stuff(\"U_PlannedStartTime\", 1, 0, '0000'),4),3,0,':')) > convert(datetime, \"U_PlannedEndDate\" + ' ' + stuff(right(stuff(\"U_PlannedEndTime\", 1, 0, '0000'),4),3,0,':'))";
                }
                else
                {
                    // This uses the same padding through '0000' || and right, so 930 becomes
                    // "0930". to_time with 'HHMI' then reads it as 09:30. Because the comparison
                    // is a strict greater-than, an order whose start equals its end passes.
                    qm.CommandText = "select \"DocEntry\", \"DocNum\", TO_TIMESTAMP(cast(\"U_PlannedStartDate\" as date) || ' ' || to_time(right('0000' || \"U_PlannedStartTime\",4), 'HHMI'))	as \"PlannedStartDateTime\", TO_TIMESTAMP(cast(\"U_PlannedEndDate\" as date) || ' ' || to_time(right('0000' || \"U_PlannedEndTime\",4), 'HHMI'))	as \"PlannedEndDateTime\" from  \"@DORBEFEN_OMOR\" where  TO_TIMESTAMP(cast(\"U_PlannedStartDate\" as date) || ' ' || to_time(right('0000' || \"U_PlannedStartTime\",4), 'HHMI')) >  TO_TIMESTAMP(cast(\"U_PlannedEndDate\" as date) || ' ' || to_time(right('0000' || \"U_PlannedEndTime\",4), 'HHMI')) ";
                }

                // Passed starts as true, so if the query returns no rows the test passes.
                this.TestData.Passed = true;
                
                var fields = new List<Tuple<string, string, string, string>>();

                using (var result = qm.Execute(string.Empty))
                {
                    for (int i = 0; i < result.RecordCount; i++)
                    {
                        fields.Add(new Tuple<string, string, string, string>(result.Fields.Item("DocEntry").Value.ToString(), result.Fields.Item("DocNum").Value.ToString(),result.Fields.Item("PlannedStartDateTime").Value.ToString(),result.Fields.Item("PlannedEndDateTime").Value.ToString()));
                        result.MoveNext();
                    }
                }

                if (fields.Count > 0)
                {
                    this.TestData.Passed = false;
                    // This header states the field order used by every entry that follows it.
                    this.TestData.AdditionalInformation.Add("The planned start date on MOR is greater than the end date: Mor(DocEntry;DocNum;PlannedStartDateTime;PlannedEndDateTime)");
                    foreach (var tuple in fields)
                    {
                        // Each entry is written as " (DocEntry; DocNum; start; end) ". Both
                        // timestamps appear as whatever ToString returns for the field values.
                        this.TestData.AdditionalInformation.Add(string.Format(" ({0}; {1}; {2}; {3}) ",tuple.Item1,tuple.Item2,tuple.Item3,tuple.Item4));
                    }
                }
                return this.TestData;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
