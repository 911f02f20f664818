// Stand-in for the ERP client's UI API (SAPbouiCOM): the stand-in client's link to the DI stand-in (the company
// database): connecting, queries, the records of UDOs and client objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static partial class Client
    {
        internal static void DiConnect(SAPbobsCOM.Company company)
        {
            var connect = company.GetType().GetMethod("Connect", Type.EmptyTypes);
            if (connect == null) throw new ComException("The DI API has no Connect");
            var rc = connect.Invoke(company, null);
            if (rc is int code && code != 0) throw new ComException("The DI API did not connect: " + code);
        }
    }

    internal static partial class Db
    {
        private static SAPbobsCOM.Company company;

        internal static SAPbobsCOM.Company Company
        {
            get
            {
                if (company == null) company = Client.ConnectDiCompany();
                return company;
            }
        }

        /// <summary>Runs SQL with its values as parameters @p0, @p1, ... through the DI stand-in's connection.</summary>
        internal static DbResult Query(string sql, params object[] args)
        {
            throw new NotSupportedException("the DI stand-in is not there yet: " + sql);
        }
    }

    /// <summary>The UDO a form is bound to: its records through the DI stand-in's general service.</summary>
    internal static class Udo
    {
        internal static string Add(Form form) => throw new NotSupportedException("the DI stand-in is not there yet");
        internal static string Update(Form form) => throw new NotSupportedException("the DI stand-in is not there yet");
        internal static void Read(Form form, string key) => throw new NotSupportedException("the DI stand-in is not there yet");
        internal static List<string> FindKeys(Form form) => new List<string>();
        internal static List<string> AllKeys(Form form) => new List<string>();
        internal static string ObjectKeyXml(Form form, string key) => key ?? string.Empty;
    }

    /// <summary>The records a choose-from-list offers: a UDO's or a client object's.</summary>
    internal static class ObjectLists
    {
        internal static DataTable Lookup(ChooseFromList cfl, string key) => null;
    }
}
