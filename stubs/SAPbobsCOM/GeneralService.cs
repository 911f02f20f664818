// Stand-in for the ERP's DI API (SAPbobsCOM): the company service and the general service of a
// user-defined object. GeneralService adds, updates, reads (by params), deletes, closes and
// cancels real rows of the UDO's header table and child tables, as registered in OUDO/UDO1 (and
// writes each change to the UDO's log table, if it keeps one).
// As in the DI API, a general service's failure throws (COMException) and sets the last error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using Npgsql;

namespace SAPbobsCOM
{
    public partial class CompanyService
    {
        private readonly Company company;

        internal CompanyService(Company company)
        {
            this.company = company;
        }

        /// <summary>The general service of the UDO with this code.</summary>
        public GeneralService GetGeneralService(string sServiceName)
        {
            company.RequireConnection();
            var udo = UdoInfo.Load(company, sServiceName);
            if (udo == null)
            {
                company.SetError(-2028, "User-defined object not found: " + sServiceName);
                throw new COMException("User-defined object not found: " + sServiceName, -2028);
            }
            return new GeneralService(company, udo);
        }

        public dynamic GetBusinessService(ServiceTypes serviceCode)
        {
            switch (serviceCode)
            {
                case ServiceTypes.SeriesService: return new SeriesService(company);
                case ServiceTypes.AlertManagementService: return new AlertManagementService(company);
                case ServiceTypes.ReportTypesService: return new ReportTypesService(company);
            }
            // Any other service type throws in this stub, while the DI API's company service
            // serves many more business services than these three.
            throw new COMException("Service not supported by the DI stand-in: " + serviceCode, -5002);
        }

        public AdminInfo GetAdminInfo()
        {
            company.RequireConnection();
            return new AdminInfo(company.Step(f => Sql.Rows(f, "SELECT * FROM \"OADM\" ORDER BY 1 LIMIT 1")).FirstOrDefault()
                ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }
    }

    /// <summary>The company's administration settings (OADM).</summary>
    public partial class AdminInfo
    {
        private readonly Dictionary<string, object> row;

        internal AdminInfo(Dictionary<string, object> row)
        {
            this.row = row;
        }

        private int Int(string column)
        {
            return row.TryGetValue(column, out var v) ? Sql.Int(v) : 0;
        }

        private string Str(string column)
        {
            return row.TryGetValue(column, out var v) ? Sql.Str(v) : string.Empty;
        }

        public int AccuracyofQuantities { get { return Int("QtyDec"); } }
        public int PriceAccuracy { get { return Int("PriceDec"); } }
        public int TotalsAccuracy { get { return Int("SumDec"); } }
        public string DecimalSeparator { get { return Str("DecSep"); } }
        public string ThousandsSeparator { get { return Str("ThousSep"); } }
        public string LocalCurrency { get { return Str("MainCurncy"); } }
        public string CompanyName { get { return Str("CompnyName"); } }
        public BoUniqueSerialNumber UniqueSerialNo
        {
            get
            {
                switch (Str("SriUniqFld"))
                {
                    case "S": return BoUniqueSerialNumber.usn_SerialNumber;
                    case "M": return BoUniqueSerialNumber.usn_MfrSerialNumber;
                    case "L": return BoUniqueSerialNumber.usn_LotNumber;
                    default: return BoUniqueSerialNumber.usn_None;
                }
            }
        }
    }

    /// <summary>A UDO as registered: code, name, type, header table and child tables.</summary>
    internal sealed class UdoInfo
    {
        internal string Code;
        internal string Name;
        internal bool IsDocument;
        internal string Table;
        internal Dictionary<string, string> Flags;
        internal List<KeyValuePair<string, string>> Children = new List<KeyValuePair<string, string>>();

        internal string Key
        {
            get { return IsDocument ? "DocEntry" : "Code"; }
        }

        internal static UdoInfo Load(Company company, string code)
        {
            return company.Step(f =>
            {
                var rows = Sql.Rows(f, "SELECT * FROM \"OUDO\" WHERE \"Code\" = @p0", code);
                if (rows.Count == 0)
                {
                    return null;
                }
                var r = rows[0];
                var info = new UdoInfo
                {
                    Code = code,
                    Name = Sql.Str(r["Name"]),
                    IsDocument = Sql.Str(r["TYPE"]) == "3",
                    Table = Sql.Str(r["TableName"]),
                    Flags = r.ToDictionary(p => p.Key, p => Sql.Str(p.Value), StringComparer.OrdinalIgnoreCase),
                };
                foreach (var c in Sql.Rows(f, "SELECT \"TableName\", \"ObjName\" FROM \"UDO1\" WHERE \"Code\" = @p0 ORDER BY \"SonNum\"", code))
                {
                    info.Children.Add(new KeyValuePair<string, string>(Sql.Str(c["TableName"]), Sql.Str(c["ObjName"])));
                }
                return info;
            });
        }

        internal string ChildTable(string name)
        {
            name = name.TrimStart('@');
            foreach (var c in Children)
            {
                if (string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    return c.Key;
                }
            }
            return null;
        }
    }

    /// <summary>The columns of a table and their PostgreSQL types.</summary>
    internal sealed class TableColumns
    {
        internal readonly string Table;
        internal readonly List<string> Names = new List<string>();
        internal readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> Defaults = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal TableColumns(Company company, string table)
        {
            Table = table;
            company.Step(f =>
            {
                foreach (var r in Sql.Rows(f, "SELECT column_name, data_type, column_default FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0 ORDER BY ordinal_position", table))
                {
                    Names.Add((string)r["column_name"]);
                    Types[(string)r["column_name"]] = (string)r["data_type"];
                    if (r["column_default"] != null)
                    {
                        Defaults.Add((string)r["column_name"]);
                    }
                }
                return 0;
            });
        }

        internal bool HasDefault(string column)
        {
            return Defaults.Contains(column);
        }

        internal string Exact(string name)
        {
            return Names.FirstOrDefault(n => n == name) ?? Names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A value given by the caller, as the column's type takes it (null for empty).</summary>
        internal object ToDb(string column, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            string type = Types[column];
            var inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "integer":
                case "smallint":
                case "bigint":
                    if (value is string si)
                    {
                        if (si.Trim().Length == 0) return null;
                        // A time field takes a time written as text too (14:30, 02:30PM).
                        if (si.Contains(":") && DateTime.TryParse(si, inv, DateTimeStyles.NoCurrentDateDefault, out DateTime st)) return st.Hour * 100 + st.Minute;
                        return type == "bigint" ? (object)long.Parse(si, inv) : int.Parse(si, inv);
                    }
                    if (value is Enum) value = Convert.ToInt32(value);
                    // A time field takes a time as hours and minutes in one number (8:00 as 800).
                    if (value is DateTime t) return t.Hour * 100 + t.Minute;
                    return type == "bigint" ? (object)Convert.ToInt64(value, inv) : Convert.ToInt32(value, inv);
                case "numeric":
                case "double precision":
                case "real":
                    if (value is string sn)
                    {
                        if (sn.Trim().Length == 0) return null;
                        return decimal.Parse(sn, NumberStyles.Float, inv);
                    }
                    return Convert.ToDecimal(value, inv);
                case "timestamp without time zone":
                case "date":
                    if (value is string sd)
                    {
                        if (sd.Trim().Length == 0) return null;
                        string[] formats = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff" };
                        DateTime d;
                        if (DateTime.TryParseExact(sd, formats, inv, DateTimeStyles.None, out d)) return d;
                        return DateTime.Parse(sd, inv);
                    }
                    return Convert.ToDateTime(value, inv);
                default:
                    if (value is DateTime dt) return dt.ToString("yyyyMMdd", inv);
                    if (value is BoYesNoEnum yn) return yn == BoYesNoEnum.tYES ? "Y" : "N";
                    if (value is Enum) return Convert.ToInt32(value).ToString(inv);
                    return Convert.ToString(value, inv);
            }
        }

        /// <summary>A stored value as the DI API returns it (the type's empty value for null).</summary>
        internal object FromDb(string column, object value)
        {
            string type = Types[column];
            switch (type)
            {
                case "integer":
                case "smallint":
                    return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
                case "bigint":
                    return value == null || value is DBNull ? 0L : Convert.ToInt64(value);
                case "numeric":
                case "double precision":
                case "real":
                    return value == null || value is DBNull ? 0d : Convert.ToDouble(value);
                case "timestamp without time zone":
                case "date":
                    return value == null || value is DBNull ? new DateTime(1899, 12, 30) : Convert.ToDateTime(value);
                default:
                    return value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal static string XmlText(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (value is DateTime d) return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public partial class GeneralService
    {
        private readonly Company company;
        private readonly UdoInfo udo;

        internal GeneralService(Company company, UdoInfo udo)
        {
            this.company = company;
            this.udo = udo;
        }

        public dynamic GetDataInterface(GeneralServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case GeneralServiceDataInterfaces.gsGeneralData: return GeneralData.NewHeader(company, udo);
                case GeneralServiceDataInterfaces.gsGeneralDataParams: return new GeneralDataParams();
            }
            throw new COMException("Data interface not supported by the DI stand-in: " + Interface, -5002);
        }

        private T Do<T>(Func<NpgsqlCommandFactory, T> action)
        {
            try
            {
                T r = company.Step(action);
                company.ClearError();
                return r;
            }
            catch (DiException e)
            {
                company.SetError(e.Code, e.Message);
                throw new COMException(e.Message, e.Code);
            }
            catch (PostgresException e)
            {
                int code = e.SqlState == "23505" ? -2035 : -1;
                company.SetError(code, e.MessageText);
                throw new COMException(e.MessageText, code);
            }
        }

        private object KeyOf(GeneralDataParams p)
        {
            object key = p.Get(udo.Key);
            if (key == null || (key is string s && s.Length == 0))
            {
                throw new DiException(-5002, "No key (" + udo.Key + ") given for " + udo.Code);
            }
            return udo.IsDocument ? (object)Convert.ToInt32(key, CultureInfo.InvariantCulture) : Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        private void RequireFlag(string flag, string what)
        {
            string v;
            if (!udo.Flags.TryGetValue(flag, out v) || v != "Y")
            {
                throw new DiException(-5006, what + " is not allowed for the user-defined object " + udo.Code);
            }
        }

        /// <summary>Adds the header row and its child rows; returns the new key.</summary>
        public GeneralDataParams Add(GeneralData Data)
        {
            return Do(f =>
            {
                var header = Data.Values;
                var cols = Data.Columns;
                var now = DateTime.Now;
                int docEntry = Sql.Int(f.Scalar("SELECT COALESCE(MAX(\"DocEntry\"), 0) + 1 FROM " + Sql.Q("@" + udo.Table)));
                object key;
                if (udo.IsDocument)
                {
                    key = docEntry;
                    header["DocEntry"] = docEntry;
                    if (!header.ContainsKey("Series") || header["Series"] == null)
                    {
                        object series = f.Scalar("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @p0", udo.Code);
                        if (series != null) header["Series"] = Convert.ToInt32(series);
                    }
                    if (!header.ContainsKey("DocNum") || header["DocNum"] == null)
                    {
                        header["DocNum"] = DocumentTables.NextDocNum(f, "@" + udo.Table, udo.Code, header.ContainsKey("Series") && header["Series"] != null ? Convert.ToInt32(header["Series"]) : 0);
                    }
                    if (!header.ContainsKey("Status") || header["Status"] == null) header["Status"] = "O";
                }
                else
                {
                    object code;
                    if (!header.TryGetValue("Code", out code) || string.IsNullOrEmpty(code as string))
                    {
                        throw new DiException(-5002, "The Code of " + udo.Code + " is missing");
                    }
                    if (f.Scalar("SELECT 1 FROM " + Sql.Q("@" + udo.Table) + " WHERE \"Code\" = @p0", code) != null)
                    {
                        throw new DiException(-2035, "This entry already exists in the following tables: " + udo.Code + " (@" + udo.Table + ") " + code);
                    }
                    key = code;
                    // A record added without a Name takes its Code as its Name, as the DI API gives it.
                    if (!header.TryGetValue("Name", out object name) || string.IsNullOrEmpty(name as string)) header["Name"] = code;
                    if (!cols.HasDefault("DocEntry"))
                    {
                        header["DocEntry"] = docEntry;
                    }
                }
                header["Object"] = udo.Code;
                header["UserSign"] = company.UserSignature;
                header["CreateDate"] = now.Date;
                header["CreateTime"] = (short)(now.Hour * 100 + now.Minute);
                header["DataSource"] = "I";
                if (!header.ContainsKey("Canceled") || header["Canceled"] == null) header["Canceled"] = "N";
                Insert(f, cols, header);
                InsertChildren(f, Data, key);
                LogTables.Write(f, udo, key);
                var result = new GeneralDataParams();
                result.SetProperty(udo.Key, key);
                company.SetNewObject(udo.Code, Convert.ToString(key, CultureInfo.InvariantCulture));
                return result;
            });
        }

        private static void Insert(NpgsqlCommandFactory f, TableColumns cols, Dictionary<string, object> values)
        {
            var names = values.Keys.Where(k => cols.Types.ContainsKey(k)).ToList();
            var args = names.Select(n => cols.ToDb(cols.Exact(n), values[n])).ToArray();
            f.Execute("INSERT INTO " + Sql.Q(cols.Table) + " (" + string.Join(", ", names.Select(n => Sql.Q(cols.Exact(n)))) + ") VALUES ("
                + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")", args);
        }

        private void InsertChildren(NpgsqlCommandFactory f, GeneralData data, object key)
        {
            foreach (var child in data.Children)
            {
                var cols = child.Value.Columns;
                int next = 1;
                foreach (var row in child.Value.Rows)
                {
                    object lineId;
                    if (row.Values.TryGetValue("LineId", out lineId) && lineId != null && Convert.ToInt32(lineId) >= next)
                    {
                        next = Convert.ToInt32(lineId) + 1;
                    }
                }
                int visOrder = 0;
                foreach (var row in child.Value.Rows)
                {
                    var values = row.Values;
                    object lineId;
                    if (!values.TryGetValue("LineId", out lineId) || lineId == null || Convert.ToInt32(lineId) <= 0)
                    {
                        values["LineId"] = next++;
                    }
                    values[udo.Key] = key;
                    values["Object"] = udo.Code;
                    if (udo.IsDocument)
                    {
                        values["VisOrder"] = visOrder++;
                    }
                    Insert(f, cols, values);
                }
            }
        }

        /// <summary>Writes the header's values and replaces the child rows by the data's rows.</summary>
        public void Update(GeneralData Data)
        {
            Do(f =>
            {
                var header = Data.Values;
                object key;
                if (!header.TryGetValue(udo.Key, out key) || key == null || (key is string s && s.Length == 0))
                {
                    throw new DiException(-5002, "No key (" + udo.Key + ") given for " + udo.Code);
                }
                key = Data.Columns.ToDb(udo.Key, key);
                var now = DateTime.Now;
                header["UpdateDate"] = now.Date;
                header["UpdateTime"] = (short)(now.Hour * 100 + now.Minute);
                var cols = Data.Columns;
                var names = header.Keys.Where(k => cols.Types.ContainsKey(k) && !string.Equals(k, udo.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                var args = new List<object> { key };
                args.AddRange(names.Select(n => cols.ToDb(cols.Exact(n), header[n])));
                int n1 = f.Execute("UPDATE " + Sql.Q(cols.Table) + " SET " + string.Join(", ", names.Select((n, i) => Sql.Q(cols.Exact(n)) + " = @p" + (i + 1)))
                    + " WHERE " + Sql.Q(udo.Key) + " = @p0", args.ToArray());
                if (n1 == 0)
                {
                    throw new DiException(-2028, "No matching records found (" + udo.Code + " " + key + ")");
                }
                foreach (var child in Data.Children)
                {
                    f.Execute("DELETE FROM " + Sql.Q(child.Value.Columns.Table) + " WHERE " + Sql.Q(udo.Key) + " = @p0", key);
                }
                InsertChildren(f, Data, key);
                LogTables.Write(f, udo, key);
                return 0;
            });
        }

        public GeneralData GetByParams(GeneralDataParams GeneralDataParams)
        {
            return Do(f =>
            {
                object key = KeyOf(GeneralDataParams);
                var data = GeneralData.NewHeader(company, udo);
                var rows = Sql.Rows(f, "SELECT * FROM " + Sql.Q("@" + udo.Table) + " WHERE " + Sql.Q(udo.Key) + " = @p0", key);
                if (rows.Count == 0)
                {
                    throw new DiException(-2028, "No matching records found (" + udo.Code + " " + key + ")");
                }
                data.LoadRow(rows[0]);
                foreach (var child in data.Children)
                {
                    foreach (var r in Sql.Rows(f, "SELECT * FROM " + Sql.Q(child.Value.Columns.Table) + " WHERE " + Sql.Q(udo.Key) + " = @p0 ORDER BY "
                        + (udo.IsDocument ? "\"VisOrder\", " : string.Empty) + "\"LineId\"", key))
                    {
                        child.Value.Add().LoadRow(r);
                    }
                }
                return data;
            });
        }

        public void Delete(GeneralDataParams GeneralDataParams)
        {
            Do(f =>
            {
                RequireFlag("CanDelete", "Delete");
                object key = KeyOf(GeneralDataParams);
                if (f.Execute("DELETE FROM " + Sql.Q("@" + udo.Table) + " WHERE " + Sql.Q(udo.Key) + " = @p0", key) == 0)
                {
                    throw new DiException(-2028, "No matching records found (" + udo.Code + " " + key + ")");
                }
                foreach (var c in udo.Children)
                {
                    f.Execute("DELETE FROM " + Sql.Q("@" + c.Key) + " WHERE " + Sql.Q(udo.Key) + " = @p0", key);
                }
                return 0;
            });
        }

        /// <summary>Closes a document (Status C).</summary>
        public void Close(GeneralDataParams GeneralDataParams)
        {
            SetState(GeneralDataParams, "CanClose", "Close", "\"Status\" = 'C'", "\"Status\" = 'O'");
        }

        /// <summary>Cancels the record (Canceled Y; a document is also closed).</summary>
        public void Cancel(GeneralDataParams GeneralDataParams)
        {
            SetState(GeneralDataParams, "CanCancel", "Cancel", udo.IsDocument ? "\"Canceled\" = 'Y', \"Status\" = 'C'" : "\"Canceled\" = 'Y'",
                "\"Canceled\" <> 'Y'" + (udo.IsDocument ? " AND \"Status\" = 'O'" : string.Empty));
        }

        private void SetState(GeneralDataParams p, string flag, string what, string set, string condition)
        {
            Do(f =>
            {
                RequireFlag(flag, what);
                if (what == "Close" && !udo.IsDocument)
                {
                    throw new DiException(-5006, "Close applies to documents only (" + udo.Code + ")");
                }
                object key = KeyOf(p);
                if (f.Scalar("SELECT 1 FROM " + Sql.Q("@" + udo.Table) + " WHERE " + Sql.Q(udo.Key) + " = @p0", key) == null)
                {
                    throw new DiException(-2028, "No matching records found (" + udo.Code + " " + key + ")");
                }
                if (f.Execute("UPDATE " + Sql.Q("@" + udo.Table) + " SET " + set + " WHERE " + Sql.Q(udo.Key) + " = @p0 AND " + condition, key) == 0)
                {
                    throw new DiException(-5006, "The record " + key + " of " + udo.Code + " is already closed or canceled");
                }
                LogTables.Write(f, udo, key);
                return 0;
            });
        }
    }

    /// <summary>The key of a UDO record (Code or DocEntry).</summary>
    public partial class GeneralDataParams
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void SetProperty(string Name, object Value)
        {
            values[Name] = Value;
        }

        public dynamic GetProperty(string Name)
        {
            object v;
            if (!values.TryGetValue(Name, out v))
            {
                throw new COMException("Property not set: " + Name, -2147024809);
            }
            return v;
        }

        internal object Get(string name)
        {
            object v;
            return values.TryGetValue(name, out v) ? v : null;
        }
    }

    /// <summary>A row of a UDO (header or child line) with its child collections.</summary>
    public partial class GeneralData
    {
        private readonly Company company;
        private readonly UdoInfo udo;
        internal readonly TableColumns Columns;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<KeyValuePair<string, GeneralDataCollection>> Children = new List<KeyValuePair<string, GeneralDataCollection>>();

        internal GeneralData(Company company, UdoInfo udo, TableColumns columns)
        {
            this.company = company;
            this.udo = udo;
            Columns = columns;
        }

        internal static GeneralData NewHeader(Company company, UdoInfo udo)
        {
            var data = new GeneralData(company, udo, new TableColumns(company, "@" + udo.Table));
            foreach (var c in udo.Children)
            {
                data.Children.Add(new KeyValuePair<string, GeneralDataCollection>(c.Key,
                    new GeneralDataCollection(company, udo, new TableColumns(company, "@" + c.Key))));
            }
            return data;
        }

        internal void LoadRow(Dictionary<string, object> row)
        {
            foreach (var p in row)
            {
                Values[p.Key] = p.Value;
            }
        }

        public void SetProperty(string Name, object Value)
        {
            string column = Columns.Exact(Name);
            if (column == null)
            {
                throw new COMException("Invalid field name: " + Name + " (" + Columns.Table + ")", -2147024809);
            }
            // Checked now, as the DI API does: a value the column cannot take fails here.
            try
            {
                Values[column] = Columns.ToDb(column, Value);
            }
            catch (FormatException e)
            {
                throw new COMException("Invalid value for " + Name + ": " + e.Message, -2147024809);
            }
        }

        public dynamic GetProperty(string Name)
        {
            string column = Columns.Exact(Name);
            if (column == null)
            {
                throw new COMException("Invalid field name: " + Name + " (" + Columns.Table + ")", -2147024809);
            }
            object v;
            Values.TryGetValue(column, out v);
            return Columns.FromDb(column, v);
        }

        /// <summary>The rows of a child table, by its table name (without @) or object name.</summary>
        public GeneralDataCollection Child(string Name)
        {
            string table = udo.ChildTable(Name);
            var c = Children.FirstOrDefault(p => p.Key == table);
            if (table == null || c.Value == null)
            {
                throw new COMException("Invalid child name: " + Name, -2147024809);
            }
            return c.Value;
        }

        /// <summary>The data as XML: the UDO's name as root, the header's columns, and for each
        /// child table a &lt;TABLE&gt;Collection element of &lt;TABLE&gt; rows.</summary>
        public string ToXMLString()
        {
            var root = new XElement(XmlConvert.EncodeLocalName(string.IsNullOrEmpty(udo.Name) ? udo.Code : udo.Name));
            AddColumns(root, this);
            foreach (var c in Children)
            {
                var collection = new XElement(XmlConvert.EncodeLocalName(c.Key + "Collection"));
                foreach (var row in c.Value.Rows)
                {
                    var e = new XElement(XmlConvert.EncodeLocalName(c.Key));
                    AddColumns(e, row);
                    collection.Add(e);
                }
                root.Add(collection);
            }
            return new XDocument(new XDeclaration("1.0", "UTF-16", null), root).ToString();
        }

        private static void AddColumns(XElement e, GeneralData data)
        {
            foreach (var n in data.Columns.Names)
            {
                object v;
                data.Values.TryGetValue(n, out v);
                e.Add(new XElement(XmlConvert.EncodeLocalName(n), TableColumns.XmlText(v)));
            }
        }

        /// <summary>Takes the header's values and the child rows from XML in the form ToXMLString gives.</summary>
        public void FromXMLString(string xmlString)
        {
            var root = XDocument.Parse(xmlString).Root;
            foreach (var e in root.Elements())
            {
                string name = XmlConvert.DecodeName(e.Name.LocalName);
                var child = name.EndsWith("Collection") ? Children.FirstOrDefault(p => p.Key + "Collection" == name) : default(KeyValuePair<string, GeneralDataCollection>);
                if (child.Value != null)
                {
                    child.Value.Rows.Clear();
                    foreach (var rowElement in e.Elements())
                    {
                        var row = child.Value.Add();
                        foreach (var ce in rowElement.Elements())
                        {
                            string column = row.Columns.Exact(XmlConvert.DecodeName(ce.Name.LocalName));
                            if (column != null)
                            {
                                row.Values[column] = row.Columns.ToDb(column, ce.Value);
                            }
                        }
                    }
                    continue;
                }
                string col = Columns.Exact(name);
                if (col != null)
                {
                    Values[col] = Columns.ToDb(col, e.Value);
                }
            }
        }
    }

    /// <summary>The rows of a UDO's child table.</summary>
    public partial class GeneralDataCollection : IEnumerable<GeneralData>
    {
        private readonly Company company;
        private readonly UdoInfo udo;
        internal readonly TableColumns Columns;
        internal readonly List<GeneralData> Rows = new List<GeneralData>();

        internal GeneralDataCollection(Company company, UdoInfo udo, TableColumns columns)
        {
            this.company = company;
            this.udo = udo;
            Columns = columns;
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public GeneralData Add()
        {
            var row = new GeneralData(company, udo, Columns);
            Rows.Add(row);
            return row;
        }

        public GeneralData Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 0 || i >= Rows.Count)
            {
                throw new COMException("Row index out of range: " + i, -2147024809);
            }
            return Rows[i];
        }

        public void Remove(object Index)
        {
            Rows.RemoveAt(Convert.ToInt32(Index));
        }

        public IEnumerator<GeneralData> GetEnumerator()
        {
            return Rows.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Rows.GetEnumerator();
        }
    }
}
