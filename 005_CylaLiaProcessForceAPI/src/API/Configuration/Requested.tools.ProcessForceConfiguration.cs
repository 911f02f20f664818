using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Configuration
{
    public partial class ProcessForceConfiguration
    {
        /// <summary>Writes one field of the configuration record; UpdateConfiguration then reads it back.</summary>
        private void Write(string field, string value)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("UPDATE \"" + ConfigurationRow.Table + "\" SET \"" + field + "\" = @p0", value);
            }
            if (values != null)
            {
                values[field] = value;
            }
        }
    }
}
