// Stand-in for the ERP client's UI API (SAPbouiCOM): the stand-in client's link to the company database.
// It reads with a connection of its own to the DI stand-in's PostgreSQL database (as the client has its
// own), and writes UDO records through the DI stand-in's general service, as the client does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace SAPbouiCOM
{
    internal static partial class Client
    {
        /// <summary>Connects the DI stand-in's company (it opens the database named by SBO_DI_CONNECTION and signs in).</summary>
        internal static void DiConnect(SAPbobsCOM.Company company)
        {
            int rc = company.Connect();
            if (rc != 0)
                throw new ComException("The company database did not connect: " + rc + " " + company.GetLastErrorDescription());
        }
    }

    internal static partial class Db
    {
        private static NpgsqlConnection connection;
        private static string connectionString;

        /// <summary>The company the client hands out (connected once; it also prepares the database).</summary>
        internal static SAPbobsCOM.Company Company => (SAPbobsCOM.Company)Client.App.Company.GetDICompany();

        private static NpgsqlConnection Connection
        {
            get
            {
                var s = Environment.GetEnvironmentVariable("SBO_DI_CONNECTION");
                s = string.IsNullOrEmpty(s) ? "Host=127.0.0.1;Username=postgres;Database=sbo" : s;
                if (connection != null && connection.State == System.Data.ConnectionState.Open && s == connectionString) return connection;
                connection?.Dispose();
                if (Client.App != null) { var unused = Company; }
                connectionString = s;
                connection = new NpgsqlConnection(s);
                connection.Open();
                return connection;
            }
        }

        /// <summary>Runs SQL with its values as parameters @p0, @p1, ...; the last statement that returns rows gives the result.</summary>
        internal static DbResult Query(string sql, params object[] args)
        {
            var result = new DbResult();
            try
            {
                using (var cmd = new NpgsqlCommand(sql, Connection))
                {
                    for (int i = 0; i < args.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
                    using (var reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0) continue;
                            result = new DbResult();
                            for (int i = 0; i < reader.FieldCount; i++)
                                result.Columns.Add(new DbColumn { Name = reader.GetName(i), Type = FieldType(reader.GetFieldType(i), reader.GetDataTypeName(i)), Size = 254 });
                            while (reader.Read())
                            {
                                var row = new object[reader.FieldCount];
                                for (int i = 0; i < row.Length; i++)
                                    row[i] = reader.IsDBNull(i) ? null : Plain(reader.GetValue(i));
                                result.Rows.Add(row);
                            }
                        }
                        while (reader.NextResult());
                    }
                }
            }
            catch (PostgresException e)
            {
                throw new ComException(e.MessageText + " [" + e.SqlState + "]");
            }
            return result;
        }

        private static BoFieldsType FieldType(Type t, string dbType)
        {
            if (t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(byte)) return BoFieldsType.ft_Integer;
            if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return BoFieldsType.ft_Float;
            if (t == typeof(DateTime)) return BoFieldsType.ft_Date;
            if (dbType == "text") return BoFieldsType.ft_Text;
            return BoFieldsType.ft_AlphaNumeric;
        }

        private static object Plain(object v)
        {
            switch (v)
            {
                case long l: return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case short s: return (int)s;
                case decimal d: return (double)d;
                case float f: return (double)f;
                case bool b: return b ? "Y" : "N";
                case TimeSpan ts: return ts.Hours * 100 + ts.Minutes;
            }
            return v;
        }
    }

    /// <summary>A UDO as registered in the company: main table, key, child tables.</summary>
    internal sealed class UdoTables
    {
        internal string Code;
        internal string Table;
        internal bool IsDocument;
        internal List<string> Children = new List<string>();

        internal string Key => IsDocument ? "DocEntry" : "Code";

        internal static UdoTables Of(string code)
        {
            var head = Db.Query("SELECT \"TableName\", \"TYPE\" FROM \"OUDO\" WHERE \"Code\" = @p0", code ?? string.Empty);
            if (head.Rows.Count == 0) return null;
            var u = new UdoTables
            {
                Code = code,
                Table = Values.ToText(head.Rows[0][0]),
                IsDocument = Values.ToText(head.Rows[0][1]) == "3",
            };
            foreach (var r in Db.Query("SELECT \"TableName\" FROM \"UDO1\" WHERE \"Code\" = @p0 ORDER BY \"SonNum\"", code).Rows)
                u.Children.Add(Values.ToText(r[0]));
            return u;
        }
    }

    /// <summary>The UDO a form is bound to: its records through the DI stand-in's general service.</summary>
    internal static class Udo
    {
        // Columns the general service fills itself.
        private static readonly HashSet<string> System = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Object", "LogInst", "UserSign", "CreateDate", "CreateTime", "UpdateDate", "UpdateTime", "DataSource",
            "Transfered", "Instance", "VisOrder", "Handwrtten", "RequestStatus", "Creator",
        };

        private static UdoTables Tables(Form form)
        {
            var u = UdoTables.Of(form.BusinessObject.Type);
            if (u == null) throw new ComException("No user-defined object " + form.BusinessObject.Type);
            return u;
        }

        private static DBDataSource Source(Form form, string table) => form.DataSources.DBDataSources.Find("@" + table);

        private static SAPbobsCOM.GeneralService Service(UdoTables u) => Db.Company.GetCompanyService().GetGeneralService(u.Code);

        private static SAPbobsCOM.GeneralDataParams Params(SAPbobsCOM.GeneralService service, UdoTables u, string key)
        {
            var p = (SAPbobsCOM.GeneralDataParams)service.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);
            p.SetProperty(u.Key, u.IsDocument ? (object)int.Parse(key, CultureInfo.InvariantCulture) : key);
            return p;
        }

        /// <summary>The form's record as general data: the main data source's current record and the child data sources' records;
        /// a child table the form holds no data source for is left out, so an update keeps its lines as the client does.</summary>
        private static SAPbobsCOM.GeneralData Data(Form form, UdoTables u, SAPbobsCOM.GeneralService service, bool withKey)
        {
            var data = (SAPbobsCOM.GeneralData)service.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralData);
            var main = Source(form, u.Table) ?? FormData.MainSource(form);
            if (main != null && main.Size > 0)
            {
                var rec = main.Records[Math.Min(main.Offset, main.Size - 1)];
                foreach (var f in main.FieldNames)
                {
                    if (System.Contains(f) || (!withKey && (f == "DocEntry" || f == "DocNum") && u.IsDocument)) continue;
                    if (rec.TryGetValue(f, out var v) && v.Length > 0) data.SetProperty(f, v);
                }
            }
            foreach (var child in u.Children)
            {
                var ds = Source(form, child);
                if (ds == null) { data.Children.RemoveAll(c => c.Key == child); continue; }
                var lines = data.Child(child);
                foreach (var rec in ds.Records)
                {
                    if (rec.Where(p => p.Key != "LineId" && p.Key != "DocEntry" && p.Key != "Code" && !System.Contains(p.Key)).All(p => p.Value.Length == 0)) continue;
                    var line = lines.Add();
                    foreach (var p in rec)
                        if (!System.Contains(p.Key) && p.Key != "DocEntry" && p.Key != "Code" && p.Value.Length > 0) line.SetProperty(p.Key, p.Value);
                }
            }
            return data;
        }

        internal static string Add(Form form)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) return ClientRecords.Add(form, screen);
            var u = Tables(form);
            var service = Service(u);
            var added = service.Add(Data(form, u, service, false));
            object key = added.GetProperty(u.Key);
            return Values.ToText(key);
        }

        internal static string Update(Form form)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) return ClientRecords.Update(form, screen);
            var u = Tables(form);
            var service = Service(u);
            service.Update(Data(form, u, service, true));
            var main = Source(form, u.Table) ?? FormData.MainSource(form);
            return main == null || main.Size == 0 ? form.BusinessObject.Key : main.GetValue(u.Key, Math.Min(main.Offset, main.Size - 1));
        }

        /// <summary>Reads a record with GetByParams into the form's data sources.</summary>
        internal static void Read(Form form, string key)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) { ClientRecords.Read(form, screen, key); return; }
            var u = Tables(form);
            var service = Service(u);
            var data = service.GetByParams(Params(service, u, key));
            var main = Source(form, u.Table);
            if (main != null)
            {
                main.Clear();
                main.InsertRecord(0);
                foreach (var f in main.FieldNames) main.SetValue(f, 0, Text((object)data.GetProperty(f)));
            }
            foreach (var child in u.Children)
            {
                var ds = Source(form, child);
                if (ds == null) continue;
                ds.Clear();
                foreach (var line in data.Child(child))
                {
                    ds.InsertRecord(ds.Size);
                    foreach (var f in ds.FieldNames) ds.SetValue(f, ds.Size - 1, Text((object)line.GetProperty(f)));
                }
            }
        }

        internal static void Delete(Form form, string key)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) { ClientRecords.Delete(screen, key); return; }
            var u = Tables(form);
            var service = Service(u);
            service.Delete(Params(service, u, key));
        }

        private static string Text(object v)
        {
            if (v is DateTime d && d.Year <= 1900) return string.Empty;
            return Values.ToText(v);
        }

        /// <summary>The keys of the records that match what the user typed in find mode, in key order.</summary>
        internal static List<string> FindKeys(Form form)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) return ClientRecords.FindKeys(form, screen);
            var u = Tables(form);
            var main = Source(form, u.Table) ?? FormData.MainSource(form);
            var conditions = new Conditions();
            if (main != null && main.Size > 0)
            {
                var rec = main.Records[0];
                foreach (var p in rec.Where(p => p.Value.Trim().Length > 0 && !System.Contains(p.Key)))
                {
                    if (conditions.Count > 0) conditions.Item(conditions.Count - 1).Relationship = BoConditionRelationship.cr_AND;
                    var c = conditions.Add();
                    c.Alias = p.Key;
                    c.Operation = p.Value.Contains("*") ? BoConditionOperation.co_START : BoConditionOperation.co_EQUAL;
                    c.CondVal = p.Value.Trim().TrimEnd('*');
                }
            }
            return Db.Select("@" + u.Table, conditions, u.Key).Rows
                .Select(r => Values.ToText(r[Db.Columns("@" + u.Table).FindIndex(c => c.Name == u.Key)])).ToList();
        }

        internal static List<string> AllKeys(Form form)
        {
            if (ClientScreens.Of(form) is ClientScreen screen) return ClientRecords.AllKeys(screen);
            var u = Tables(form);
            return Db.Query("SELECT " + Db.Quote(u.Key) + " FROM " + Db.Quote("@" + u.Table) + " ORDER BY 1").Rows.Select(r => Values.ToText(r[0])).ToList();
        }

        /// <summary>The key of a record as the client gives it in ObjectKey: XML with the key field.</summary>
        internal static string ObjectKeyXml(Form form, string key)
        {
            if (string.IsNullOrEmpty(key)) return string.Empty;
            if (ClientScreens.Of(form) is ClientScreen screen) return ClientRecords.ObjectKeyXml(screen, key);
            var u = UdoTables.Of(form.BusinessObject.Type);
            string field = u?.Key ?? "Code";
            string root = global::System.Xml.XmlConvert.EncodeLocalName((form.BusinessObject.Type ?? "Object") + "Params");
            return "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><" + root + "><" + field + ">" + global::System.Security.SecurityElement.Escape(key) + "</" + field + "></" + root + ">";
        }
    }

    /// <summary>The records a choose-from-list offers: a UDO's or a client object's, within the list's conditions.</summary>
    internal static class ObjectLists
    {
        // Client objects the add-on's lists name: object type -> table, key field.
        private static readonly Dictionary<string, (string Table, string Key)> ClientObjects = new Dictionary<string, (string, string)>
        {
            ["1"] = ("OACT", "AcctCode"), ["2"] = ("OCRD", "CardCode"), ["4"] = ("OITM", "ItemCode"), ["12"] = ("OUSR", "USER_CODE"),
            ["10000206"] = ("OBIN", "AbsEntry"),
            ["13"] = ("OINV", "DocEntry"), ["14"] = ("ORIN", "DocEntry"), ["15"] = ("ODLN", "DocEntry"), ["16"] = ("ORDN", "DocEntry"),
            ["17"] = ("ORDR", "DocEntry"), ["18"] = ("OPCH", "DocEntry"), ["19"] = ("ORPC", "DocEntry"), ["20"] = ("OPDN", "DocEntry"),
            ["21"] = ("ORPD", "DocEntry"), ["22"] = ("OPOR", "DocEntry"), ["23"] = ("OQUT", "DocEntry"), ["24"] = ("ORCT", "DocEntry"),
            ["25"] = ("ODPS", "DeposId"), ["30"] = ("OJDT", "TransId"), ["46"] = ("OVPM", "DocEntry"), ["52"] = ("OITB", "ItmsGrpCod"),
            ["57"] = ("OCHO", "CheckKey"), ["59"] = ("OIGN", "DocEntry"), ["60"] = ("OIGE", "DocEntry"), ["61"] = ("OPRC", "PrcCode"),
            ["62"] = ("OOCR", "OcrCode"), ["63"] = ("OPRJ", "PrjCode"), ["64"] = ("OWHS", "WhsCode"), ["66"] = ("OITT", "Code"),
            ["67"] = ("OWTR", "DocEntry"), ["68"] = ("OWKO", "WorkOrdr"), ["76"] = ("ODPT", "DeposNum"), ["112"] = ("ODRF", "DocEntry"),
            ["162"] = ("OMRV", "DocEntry"), ["171"] = ("OHEM", "empID"), ["202"] = ("OWOR", "DocEntry"), ["290"] = ("ORSC", "ResCode"),
            ["10000044"] = ("OBTN", "AbsEntry"), ["1250000001"] = ("OWTQ", "DocEntry"), ["1470000113"] = ("OPRQ", "DocEntry"),
            ["540000006"] = ("OPQT", "DocEntry"), ["10000199"] = ("OUOM", "UomEntry"),
            ["11"] = ("OCPR", "CntctCode"), ["94"] = ("OSRI", "SysSerial"), ["176"] = ("OINS", "insID"),
            ["106"] = ("OIBT", "BatchNum"), ["10000045"] = ("OSRN", "AbsEntry"),
        };

        /// <summary>The record whose key is the value, as a data table with all its fields; null when none.</summary>
        internal static DataTable Lookup(ChooseFromList cfl, string value)
        {
            string table, key;
            // Lists work only for registered UDOs and for the object types in ClientObjects; any
            // other type throws here, while the client itself offers lists for many more of its
            // objects.
            var udo = UdoTables.Of(cfl.ObjectType);
            if (udo != null)
            {
                table = "@" + udo.Table;
                key = udo.Key;
            }
            else if (ClientObjects.TryGetValue(cfl.ObjectType ?? string.Empty, out var known))
            {
                (table, key) = known;
            }
            else throw new ComException("The stand-in client has no list of object " + cfl.ObjectType);
            var conditions = cfl.CurrentConditions.Copy();
            var args = new List<object>();
            var where = Db.Where(conditions, args, Db.Dates(table));
            args.Add(value ?? string.Empty);
            var sql = "SELECT * FROM " + Db.Quote(table) + " WHERE " + (where.Length > 0 ? "(" + where + ") AND " : string.Empty)
                + "CAST(" + Db.Quote(key) + " AS VARCHAR) = @p" + (args.Count - 1);
            var result = Db.Query(sql, args.ToArray());
            if (result.Rows.Count == 0) return null;
            var dt = new DataTable(cfl.UniqueID);
            foreach (var c in result.Columns) dt.columns.Add(new DataColumn(dt, c.Name, c.Type, c.Size));
            foreach (var r in result.Rows) dt.rows.Add(dt.columns.Select((c, i) => c.Coerce(r[i])).ToArray());
            return dt;
        }
    }
}
