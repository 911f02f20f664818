namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial interface IResource
    {
        ResourcePlanningInformationTableType U_WarningTable { get; set; }

        /// <summary>Sets the warning's SQL variable from its table and field.</summary>
        void SetWarningSqlVariable();
    }

    public partial class Resource
    {
        public ResourcePlanningInformationTableType U_WarningTable { get { return Get<ResourcePlanningInformationTableType>(); } set { Set(value); } }
        public string U_WarningSqlVariable { get { return Get<string>(); } set { Set(value); } }

        public void SetWarningSqlVariable()
        {
            U_WarningSqlVariable = ResourcePlanningInformation.GetSqlVariable(U_WarningTable, U_WarningField);
        }
    }

    public partial interface IResourcePlanningInformation
    {
        ResourcePlanningInformationTableType U_Table { get; set; }

        /// <summary>Sets the current line's SQL variable from its table and field.</summary>
        void SetSqlVariable();
    }

    public partial class ResourcePlanningInformation
    {
        public ResourcePlanningInformationTableType U_Table { get { return Get<ResourcePlanningInformationTableType>(); } set { Set(value); } }

        public void SetSqlVariable()
        {
            U_SqlVariable = GetSqlVariable(U_Table, U_Field);
        }

        /// <summary>
        /// "@table.field" (e.g. "@OMOR.U_Color", "@Dyn.#OprStart"), the form the planning information
        /// screen stores and the chart reads; empty when no table is chosen.
        /// </summary>
        internal static string GetSqlVariable(ResourcePlanningInformationTableType table, string field)
        {
            string code = (string)API.Core.FieldValueConverter.ToDatabase(table);
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }
            return string.Format("@{0}.{1}", code, (field ?? string.Empty).Trim());
        }
    }
}
