// Replacement of the maker's framework (CylaLia.Core), written from its callers: the database kind
// behind the company. The callers spell the two kinds in many ways; each spelling they use is a
// name of the same value.
namespace CylaLia.Core.Connection
{
    public enum DatabaseType
    {
        MSSQL = 0,
        MsSql = MSSQL, MsSQL = MSSQL, Mssql = MSSQL, mssql = MSSQL, MSQL = MSSQL, MS_SQL = MSSQL,
        SQL = MSSQL, SqlServer = MSSQL, SQLServer = MSSQL, dt_MSSQL = MSSQL, dtMSSQL = MSSQL,
        dst_MSSQL = MSSQL, odbcdt_SqlServer = MSSQL, MSSQL2005 = MSSQL,
        MsSql2005 = MSSQL, MsSql2008 = MSSQL, dst_MSSQL2005 = MSSQL,

        HANA = 1,
        Hana = HANA, hana = HANA, SAPHANA = HANA, SAP_HANA = HANA, HANADB = HANA, HANA_DB = HANA,
        HDB = HANA, hdbDataBase = HANA, dt_HANADB = HANA, dst_HANADB = HANA, DST_HANADB = HANA,
        DST_HANA = HANA, DatabaseType_HANADB = HANA, psdt_HANA = HANA, db_Hanadb = HANA,

        MySQL = 2,
    }

    public enum ConnectionType
    {
        DIAPI = 0,
        DIRECT = 1,
        Addon = 2,
        /// <summary>The connection to the company through the DI API, as some callers name it.</summary>
        SBO = DIAPI,
        /// <summary>The add-on's connection through the client (UI API), as some callers name it.</summary>
        UI = Addon,
        /// <summary>A connection of the business object model (the client's own process), for which the order recommendation transfer shows a progress bar; not the add-on's.</summary>
        BusinessObjectModel = 3,
    }
}
