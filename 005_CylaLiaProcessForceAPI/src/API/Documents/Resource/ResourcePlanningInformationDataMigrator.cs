using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>
    /// Moves each resource's planning information from the header fields the old planning info screen
    /// wrote (U_Info1..U_Info8 with their labels U_LInfo1..U_LInfo8, and the warning U_Wrnng) into the
    /// planning information lines (DORBEFEN_RSC3) and the warning fields. A value is a query when it
    /// starts with SELECT, CALL or EXEC, else a reference "@Table.Field": the two forms that screen
    /// stored. An empty label takes "Info n", the caption the chart showed for it. A resource that
    /// fails is listed in Errors as "code\t\t\tmessage"; the others go on.
    /// </summary>
    public class ResourcePlanningInformationDataMigrator
    {
        private readonly string token;

        public ResourcePlanningInformationDataMigrator(string token)
        {
            this.token = token;
        }

        public List<string> Errors { get; } = new List<string>();

        public void Migrate()
        {
            var codes = new List<string>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_ORSC\" ORDER BY \"Code\"");
                for (; !rs.EoF; rs.MoveNext())
                    codes.Add(rs.Fields.Item("Code").Value.ToString());
            }
            foreach (string code in codes)
            {
                try
                {
                    var resource = new Resource(token);
                    if (resource.GetByKey(code) != 0)
                        throw new Exception(resource.ErrorDescription);
                    string[] infos = { resource.U_Info1, resource.U_Info2, resource.U_Info3, resource.U_Info4, resource.U_Info5, resource.U_Info6, resource.U_Info7, resource.U_Info8 };
                    string[] labels = { resource.U_LInfo1, resource.U_LInfo2, resource.U_LInfo3, resource.U_LInfo4, resource.U_LInfo5, resource.U_LInfo6, resource.U_LInfo7, resource.U_LInfo8 };
                    bool changed = false;
                    for (int i = 0; i < infos.Length; i++)
                    {
                        if (string.IsNullOrEmpty(infos[i]))
                            continue;
                        var line = resource.PlanningInformation;
                        line.Add();
                        line.U_PlanningInfo = string.IsNullOrEmpty(labels[i]) ? "Info " + (i + 1) : labels[i];
                        bool query = IsQuery(infos[i]);
                        line.U_IsSqlQueryEnabled = query ? YesNoType.Yes : YesNoType.No;
                        line.U_SqlQuery = query ? infos[i].Trim() : string.Empty;
                        line.U_Table = query ? ResourcePlanningInformationTableType.NORMAL : Table(infos[i]);
                        line.U_Field = query ? string.Empty : Field(infos[i]);
                        line.SetSqlVariable();
                        changed = true;
                    }
                    if (!string.IsNullOrEmpty(resource.U_Wrnng))
                    {
                        bool query = IsQuery(resource.U_Wrnng);
                        resource.U_IsWarnSqlEnabled = query ? YesNoType.Yes : YesNoType.No;
                        resource.U_WarningSqlQuery = query ? resource.U_Wrnng.Trim() : string.Empty;
                        resource.U_WarningTable = query ? ResourcePlanningInformationTableType.NORMAL : Table(resource.U_Wrnng);
                        resource.U_WarningField = query ? string.Empty : Field(resource.U_Wrnng);
                        resource.SetWarningSqlVariable();
                        changed = true;
                    }
                    if (changed && resource.Update() != 0)
                        throw new Exception(resource.ErrorDescription);
                }
                catch (Exception ex)
                {
                    Errors.Add(code + "\t\t\t" + ex.Message);
                }
            }
        }

        private static bool IsQuery(string value)
        {
            string text = value.Trim().ToUpper();
            return text.StartsWith("SELECT") || text.StartsWith("CALL") || text.StartsWith("EXEC");
        }

        /// <summary>The table of "@Table.Field" (NORMAL when the value is no such reference).</summary>
        private static ResourcePlanningInformationTableType Table(string reference)
        {
            int dot = reference.IndexOf('.');
            string table = reference.StartsWith("@") && dot > 1 ? reference.Substring(1, dot - 1).Trim() : string.Empty;
            return table.Length == 0 ? ResourcePlanningInformationTableType.NORMAL
                : (ResourcePlanningInformationTableType)FieldValueConverter.ToFieldType(table, typeof(ResourcePlanningInformationTableType));
        }

        private static string Field(string reference)
        {
            int dot = reference.IndexOf('.');
            return reference.StartsWith("@") && dot > 1 ? reference.Substring(dot + 1).Trim() : string.Empty;
        }
    }
}
