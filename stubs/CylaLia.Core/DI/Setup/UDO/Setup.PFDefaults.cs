// Replacement of the maker's framework (CylaLia.Core), written from its callers: the add-on's own
// settings row (Code '1' of @DORBEFEN_CONFIG, whose U_DbVer the callers read as the database
// version): its default values and the version reached by the setup.
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Setup.UDO
{
    public partial class Setup
    {
        private const string ConfigTable = "@DORBEFEN_CONFIG";
        private const string ConfigCode = "1";

        /// <summary>Adds the settings row; each setting takes its field's default value.</summary>
        public static void SetPFDefaultSettings(string token)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT 1 FROM \"" + ConfigTable + "\" WHERE \"Code\" = @p0", ConfigCode);
                if (rs.RecordCount > 0)
                    return;
                rs.DoQuery("INSERT INTO \"" + ConfigTable + "\" (\"Code\", \"Name\", \"DocEntry\") SELECT @p0, @p1, COALESCE(MAX(\"DocEntry\"), 0) + 1 FROM \"" + ConfigTable + "\"",
                    ConfigCode, ConfigCode);
            }
        }

        internal static void SetDbVersion(string token, double version)
        {
            SetPFDefaultSettings(token);
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("UPDATE \"" + ConfigTable + "\" SET \"U_DbVer\" = @p0 WHERE \"Code\" = @p1",
                    version.ToString(CultureInfo.InvariantCulture), ConfigCode);
            }
        }
    }
}
