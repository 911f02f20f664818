// Stand-in for the ERP's DI API (SAPbobsCOM): the bridge object (SBObob), the series service
// (NNM1 numbering series, ONNM default series per object), the item price of the company service
// (special prices OSPP, else the price list of the business partner in ITM1) and the stored
// choose-from-list layouts (OCFL/CFL1).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public partial class SBObob
    {
        private readonly Company company;

        internal SBObob(Company company)
        {
            this.company = company;
        }

        private Recordset Query(string sql, params object[] values)
        {
            var rs = new Recordset(company);
            rs.Run(sql, values);
            return rs;
        }

        /// <summary>The valid values (value, description) of a field: of a user field as recorded
        /// in UFD1, of a client field as listed in the stand-in's DI_FIELD_VALUES.</summary>
        public Recordset GetFieldValidValues(string TableName, string FieldName)
        {
            if (FieldName.StartsWith("U_"))
            {
                return Query("SELECT v.\"FldValue\" AS \"Value\", v.\"Descr\" AS \"Description\" FROM \"UFD1\" v JOIN \"CUFD\" f ON f.\"TableID\" = v.\"TableID\" AND f.\"FieldID\" = v.\"FieldID\" "
                    + "WHERE v.\"TableID\" = @p0 AND f.\"AliasID\" = @p1 ORDER BY v.\"IndexID\"", TableName, FieldName.Substring(2));
            }
            return Query("SELECT \"FldValue\" AS \"Value\", \"Descr\" AS \"Description\" FROM \"DI_FIELD_VALUES\" WHERE \"TableName\" = @p0 AND \"FieldName\" = @p1 ORDER BY \"IndexID\"", TableName, FieldName);
        }

        /// <summary>The company's date format (OADM.DateFormat and DateSep) as a .NET format.</summary>
        private string DateFormat()
        {
            var row = company.Step(f => Sql.Rows(f, "SELECT \"DateFormat\", \"DateSep\" FROM \"OADM\" ORDER BY \"Code\" LIMIT 1")).FirstOrDefault();
            string format;
            switch (row == null ? "3" : Sql.Str(row["DateFormat"]))
            {
                case "0": format = "dd/MM/yy"; break;
                case "1": format = "dd/MM/yyyy"; break;
                case "2": format = "MM/dd/yy"; break;
                case "4": format = "yyyy/MM/dd"; break;
                case "5": format = "dd/MMMM/yyyy"; break;
                case "6": format = "yy/MM/dd"; break;
                default: format = "MM/dd/yyyy"; break;
            }
            string separator = row == null ? "/" : Sql.Str(row["DateSep"]);
            return format.Replace("/", "'" + (separator.Length > 0 ? separator : "/") + "'");
        }

        /// <summary>The date as text in the company's date format.</summary>
        public Recordset Format_DateToString(DateTime Date)
        {
            return Query("SELECT CAST(@p0 AS varchar(30)) AS \"Date\"", Date.ToString(DateFormat(), CultureInfo.InvariantCulture));
        }

        /// <summary>The date read from text in the company's date format.</summary>
        public Recordset Format_StringToDate(string Date)
        {
            DateTime date = DateTime.ParseExact(Date, DateFormat(), CultureInfo.InvariantCulture);
            return Query("SELECT CAST(@p0 AS timestamp) AS \"Date\"", date);
        }

        /// <summary>The exchange rate of the currency on the date (ORTT); none for a missing rate.</summary>
        public Recordset GetCurrencyRate(string Currency, DateTime Date)
        {
            return Query("SELECT \"Rate\" FROM \"ORTT\" WHERE \"Currency\" = @p0 AND \"RateDate\" = @p1::date "
                + "UNION ALL SELECT 1 FROM \"OADM\" WHERE \"MainCurncy\" = @p0", Currency, Date.Date);
        }

        /// <summary>The user's level of a permission: 1 full (superusers always), 2 read only, 0 none.</summary>
        public Recordset GetSystemPermission(string UserCode, string PermissionID)
        {
            return Query("SELECT CASE WHEN u.\"SUPERUSER\" = 'Y' OR p.\"Permission\" = 'F' THEN '1' WHEN p.\"Permission\" = 'R' THEN '2' ELSE '0' END AS \"Permission\" "
                + "FROM \"OUSR\" u LEFT JOIN \"USR3\" p ON p.\"UserLink\" = u.\"USERID\" AND p.\"PermId\" = @p1 WHERE u.\"USER_CODE\" = @p0", UserCode, PermissionID);
        }
    }

    public partial class Recordset
    {
        /// <summary>Runs the stand-in's own SQL with its values as parameters.</summary>
        internal void Run(string sql, params object[] values)
        {
            Execute(sql, values);
        }
    }

    public enum BoSeriesGroupEnum
    {
        sg_Group1 = 1,
    }

    public partial class SeriesService
    {
        private readonly Company company;

        internal SeriesService(Company company)
        {
            this.company = company;
        }

        public dynamic GetDataInterface(SeriesServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case SeriesServiceDataInterfaces.ssdiSeries: return new SeriesData();
                case SeriesServiceDataInterfaces.ssdiSeriesCollection: return new SeriesCollection();
                case SeriesServiceDataInterfaces.ssdiDocumentTypeParams: return new DocumentTypeParams();
            }
            throw new COMException("Data interface not supported by the DI stand-in: " + Interface, -5002);
        }

        private const string Select = "SELECT \"Series\", \"SeriesName\", \"ObjectCode\", \"DocSubType\", \"Indicator\", \"GroupCode\", \"InitialNum\", \"NextNumber\", "
            + "\"LastNum\", \"BeginStr\", \"EndStr\", \"Remark\", \"Locked\", \"BPLId\" FROM \"NNM1\" ";

        /// <summary>The series of a document type (NNM1), in series order.</summary>
        public SeriesCollection GetDocumentSeries(DocumentTypeParams Params)
        {
            var rows = company.Step(f => Sql.Rows(f, Select + "WHERE \"ObjectCode\" = @p0 ORDER BY \"Series\"", Params.Document));
            var c = new SeriesCollection();
            c.Items.AddRange(rows.Select(SeriesData.From));
            return c;
        }

        /// <summary>The default series of a document type: the user's (NNM2), else the object's (ONNM).</summary>
        public Series GetDefaultSeries(DocumentTypeParams Params)
        {
            var rows = company.Step(f => Sql.Rows(f, Select + "WHERE \"Series\" = COALESCE("
                + "(SELECT \"Series\" FROM \"NNM2\" WHERE \"ObjectCode\" = @p0 AND \"UserSign\" = @p1 LIMIT 1), "
                + "(SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @p0 LIMIT 1))", Params.Document, company.UserSignature));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No default series for " + Params.Document);
                throw new COMException("No default series for " + Params.Document, -2028);
            }
            return SeriesData.From(rows[0]);
        }

        /// <summary>Adds a numbering series (NNM1); the first series of an object becomes its default.</summary>
        public SeriesParams AddSeries(Series Data)
        {
            try
            {
                int series = company.Step(f =>
                {
                    if (string.IsNullOrEmpty(Data.Name) || string.IsNullOrEmpty(Data.Document))
                    {
                        throw new DiException(-5002, "A series needs a name and a document type");
                    }
                    if (f.Scalar("SELECT 1 FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 AND \"SeriesName\" = @p1", Data.Document, Data.Name) != null)
                    {
                        throw new DiException(-2035, "This entry already exists in the following tables: Series (NNM1) " + Data.Name);
                    }
                    int s = DiRecord.NextKey(f, "NNM1", "Series");
                    int initial = Data.InitialNumber > 0 ? Data.InitialNumber : 1;
                    f.Execute("INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\", \"DocSubType\", \"Indicator\", \"GroupCode\", \"InitialNum\", \"NextNumber\", "
                        + "\"LastNum\", \"BeginStr\", \"EndStr\", \"Remark\", \"Locked\") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p6, @p7, @p8, @p9, @p10, @p11)",
                        s, Data.Name, Data.Document, "--", Data.PeriodIndicator ?? "Default", ((int)Data.GroupCode).ToString(CultureInfo.InvariantCulture),
                        initial, Data.LastNumber > 0 ? (object)Data.LastNumber : null, string.Empty, string.Empty, Data.Remarks ?? string.Empty,
                        Sql.YesNo(Data.Locked));
                    f.Execute("INSERT INTO \"ONNM\" (\"ObjectCode\", \"DfltSeries\", \"AutoKey\") SELECT @p0, @p1, 1 WHERE NOT EXISTS (SELECT 1 FROM \"ONNM\" WHERE \"ObjectCode\" = @p0)",
                        Data.Document, s);
                    return s;
                });
                company.ClearError();
                return new SeriesParams { Series = series };
            }
            catch (DiException e)
            {
                company.SetError(e.Code, e.Message);
                throw new COMException(e.Message, e.Code);
            }
        }
    }

    public partial class DocumentTypeParams
    {
        public string Document { get; set; } = string.Empty;
    }

    public partial class SeriesParams
    {
        public int Series { get; set; }
    }

    /// <summary>A numbering series (an interface, as its property Series bears its own name).</summary>
    public partial interface Series
    {
        int Series { get; set; }
        string Name { get; set; }
        string Document { get; set; }
        string PeriodIndicator { get; set; }
        BoSeriesGroupEnum GroupCode { get; set; }
        int InitialNumber { get; set; }
        int NextNumber { get; set; }
        int LastNumber { get; set; }
        string Remarks { get; set; }
        BoYesNoEnum Locked { get; set; }
    }

    public sealed partial class SeriesData : Series
    {
        public int Series { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Document { get; set; } = string.Empty;
        public string PeriodIndicator { get; set; } = "Default";
        public BoSeriesGroupEnum GroupCode { get; set; } = BoSeriesGroupEnum.sg_Group1;
        public int InitialNumber { get; set; }
        public int NextNumber { get; set; }
        public int LastNumber { get; set; }
        public string Remarks { get; set; } = string.Empty;
        public BoYesNoEnum Locked { get; set; } = BoYesNoEnum.tNO;

        internal static Series From(Dictionary<string, object> r)
        {
            int group;
            int.TryParse(Sql.Str(r["GroupCode"]), out group);
            return new SeriesData
            {
                Series = Sql.Int(r["Series"]),
                Name = Sql.Str(r["SeriesName"]),
                Document = Sql.Str(r["ObjectCode"]),
                PeriodIndicator = Sql.Str(r["Indicator"]),
                GroupCode = group > 0 ? (BoSeriesGroupEnum)group : BoSeriesGroupEnum.sg_Group1,
                InitialNumber = Sql.Int(r["InitialNum"]),
                NextNumber = Sql.Int(r["NextNumber"]),
                LastNumber = Sql.Int(r["LastNum"]),
                Remarks = Sql.Str(r["Remark"]),
                Locked = Sql.YesNo(r["Locked"]),
            };
        }
    }

    public partial class SeriesCollection : IEnumerable
    {
        internal readonly List<Series> Items = new List<Series>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Series Item(object Index)
        {
            return Items[Convert.ToInt32(Index)];
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public partial class CompanyService
    {
        public dynamic GetDataInterface(CompanyServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case CompanyServiceDataInterfaces.csdiItemPriceParams: return new ItemPriceParams();
            }
            // Every data interface other than the item price parameters throws here, unlike the
            // company service, which also supplies other data interfaces.
            throw new COMException("Data interface not supported by the DI stand-in: " + Interface, -5002);
        }

        /// <summary>The item's price for the business partner: its special price (OSPP), else the
        /// price of the partner's price list (OCRD.ListNum, ITM1).</summary>
        public ItemPriceReturnParams GetItemPrice(ItemPriceParams ItemPriceParams)
        {
            company.RequireConnection();
            // This stub reads only the item and partner codes: Date, UoMQuantity and UoMEntry are
            // ignored, unlike the company service, which takes the date and quantity into account
            // when it works out the price.
            var rows = company.Step(f => Sql.Rows(f,
                "SELECT \"Price\", \"Currency\", \"Discount\" FROM \"OSPP\" WHERE \"ItemCode\" = @p0 AND \"CardCode\" = @p1 "
                + "UNION ALL SELECT p.\"Price\", p.\"Currency\", 0 FROM \"ITM1\" p JOIN \"OCRD\" c ON c.\"ListNum\" = p.\"PriceList\" "
                + "WHERE p.\"ItemCode\" = @p0 AND c.\"CardCode\" = @p1", ItemPriceParams.ItemCode, ItemPriceParams.CardCode));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No price for item " + ItemPriceParams.ItemCode);
                throw new COMException("No price for item " + ItemPriceParams.ItemCode, -2028);
            }
            return new ItemPriceReturnParams
            {
                Price = rows[0]["Price"] == null ? 0d : Convert.ToDouble(rows[0]["Price"]),
                Currency = Sql.Str(rows[0]["Currency"]),
                Discount = rows[0]["Discount"] == null ? 0d : Convert.ToDouble(rows[0]["Discount"]),
            };
        }
    }

    public partial class ItemPriceParams
    {
        public string CardCode { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;
        public double UoMQuantity { get; set; }
        public int UoMEntry { get; set; }
        public DateTime Date { get; set; } = DateTime.Today;
    }

    public partial class ItemPriceReturnParams
    {
        public double Price { get; set; }
        public string Currency { get; set; } = string.Empty;
        public double Discount { get; set; }
    }

    /// <summary>A stored choose-from-list layout of an object (OCFL/CFL1).</summary>
    public partial class ChooseFromList
    {
        private readonly Company company;

        internal ChooseFromList(Company company)
        {
            this.company = company;
            ChooseFromList_Lines = new ChooseFromList_Lines();
        }

        public string ObjectName { get; set; } = string.Empty;
        public ChooseFromList_Lines ChooseFromList_Lines { get; }

        public bool GetByKey(string ObjectName)
        {
            this.ObjectName = ObjectName;
            var rows = company.Step(f => Sql.Rows(f, "SELECT \"FieldNo\", \"DispName\" AS \"DisplayedName\", \"GroupBy\", \"Visible\", \"ShowType\", \"SortOrder\", \"VisIndex\" AS \"VisualIndex\" "
                + "FROM \"CFL1\" WHERE \"ObjName\" = @p0 ORDER BY \"LineNum\"", ObjectName));
            ChooseFromList_Lines.Load(rows);
            bool found = company.Scalar("SELECT 1 FROM \"OCFL\" WHERE \"ObjName\" = @p0", ObjectName) != null;
            if (!found)
            {
                company.SetError(-2028, "No matching records found (choose from list " + ObjectName + ")");
            }
            return found;
        }

        /// <summary>Stores the layout (its lines that hold a field).</summary>
        public int Update()
        {
            return company.Run(f =>
            {
                if (string.IsNullOrEmpty(ObjectName))
                {
                    throw new DiException(-5002, "No object name");
                }
                f.Execute("INSERT INTO \"OCFL\" (\"ObjName\") SELECT @p0 WHERE NOT EXISTS (SELECT 1 FROM \"OCFL\" WHERE \"ObjName\" = @p0)", ObjectName);
                f.Execute("DELETE FROM \"CFL1\" WHERE \"ObjName\" = @p0", ObjectName);
                int n = 0;
                foreach (var r in ChooseFromList_Lines.Rows)
                {
                    if (string.IsNullOrEmpty(RowValues.Get(r, "FieldNo", string.Empty)))
                    {
                        continue;
                    }
                    f.Execute("INSERT INTO \"CFL1\" (\"ObjName\", \"LineNum\", \"FieldNo\", \"DispName\", \"GroupBy\", \"Visible\", \"ShowType\", \"SortOrder\", \"VisIndex\") "
                        + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", ObjectName, n++, RowValues.Get(r, "FieldNo", string.Empty),
                        RowValues.Get(r, "DisplayedName", string.Empty), Sql.YesNo(RowValues.Get(r, "GroupBy", BoYesNoEnum.tNO)),
                        Sql.YesNo(RowValues.Get(r, "Visible", BoYesNoEnum.tNO)), Sql.YesNo(RowValues.Get(r, "ShowType", BoYesNoEnum.tNO)),
                        (int)RowValues.Get(r, "SortOrder", SortOrderEnum.soAscending), RowValues.Get(r, "VisualIndex", 0));
                }
            });
        }
    }

    public partial class ChooseFromList_Lines : DiLines
    {
        public string FieldNo { get { return Get("FieldNo", string.Empty); } set { Set("FieldNo", value); } }
        public string DisplayedName { get { return Get("DisplayedName", string.Empty); } set { Set("DisplayedName", value); } }
        public BoYesNoEnum GroupBy { get { return Get("GroupBy", BoYesNoEnum.tNO); } set { Set("GroupBy", value); } }
        public BoYesNoEnum Visible { get { return Get("Visible", BoYesNoEnum.tNO); } set { Set("Visible", value); } }
        public BoYesNoEnum ShowType { get { return Get("ShowType", BoYesNoEnum.tNO); } set { Set("ShowType", value); } }
        public SortOrderEnum SortOrder { get { return Get("SortOrder", SortOrderEnum.soAscending); } set { Set("SortOrder", value); } }
        public int VisualIndex { get { return Get("VisualIndex", 0); } set { Set("VisualIndex", value); } }
    }
}
