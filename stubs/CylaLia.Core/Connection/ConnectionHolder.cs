// Replacement of the maker's framework (CylaLia.Core), written from its callers: holds the
// connection the add-on hands over at start, and the company's transaction and date helpers.

using System;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.UI.PipeEvents.Server;

namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        /// <summary>Hands the UI application and the DI company to the framework.</summary>
        public static void Initialize(SAPbouiCOM.Application application, SAPbobsCOM.Company company)
        {
            UIDIConnection = new UIDIConnection(application, company);
        }

        public static IUIDIConnection UIDIConnection { get; set; }

        public static ConnectionType ConType { get; set; } = ConnectionType.DIAPI;

        public static SAPbobsCOM.Company Company
        {
            get { return UIDIConnection?.Company; }
        }

        private static SAPbouiCOM.Application application;

        /// <summary>The client the add-on is attached to (the connection's, unless set apart).</summary>
        public static SAPbouiCOM.Application Application
        {
            get { return application ?? UIDIConnection?.Application; }
            set { application = value; }
        }

        public static DatabaseType DbType
        {
            get { return UIDIConnection != null ? UIDIConnection.DbType : DatabaseType.HANA; }
        }

        public static SAPbobsCOM.Company GetCompany(string token = "")
        {
            return Company;
        }

        public static bool InTransaction(string token = "")
        {
            return Company != null && Company.InTransaction;
        }

        public static void StartTransaction(string token = "")
        {
            Company.StartTransaction();
        }

        public static void EndTransaction(string token = "", BoWfTransOpt option = BoWfTransOpt.wf_Commit)
        {
            if (Company.InTransaction)
                Company.EndTransaction(option);
        }

        /// <summary>The company's date: the database server's current date.</summary>
        public static DateTime GetCompanyDate(string token = "")
        {
            return GetCompanyDateTime(token).Date;
        }

        public static DateTime GetCompanyDateTime(string token = "")
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT LOCALTIMESTAMP");
                return Convert.ToDateTime(rs.Fields.Item(0).Value);
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        /// <summary>The add-on's event server, to which the hosted views are pointed.</summary>
        public static EventServer EventServer { get; set; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: ending
// the transaction with the option alone (the close manufacturing orders screen rolls back so).
namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        public static void EndTransaction(BoWfTransOpt option)
        {
            EndTransaction(string.Empty, option);
        }
    }
}
