// Stand-in for the ERP's DI API (SAPbobsCOM): the company connection, over PostgreSQL (Npgsql).
// The connection string comes from the environment variable SBO_DI_CONNECTION; the server type
// reported is HANA, so the add-on's SQL takes its HANA form and runs as written.
using System;
using System.Runtime.InteropServices;
using Npgsql;

namespace SAPbobsCOM
{
    public partial class Company
    {
        internal NpgsqlConnection Connection;
        internal NpgsqlTransaction Transaction;
        private NpgsqlTransaction stepTransaction;
        private int lastErrorCode;
        private string lastErrorDescription = string.Empty;
        private string newObjectKey = string.Empty;
        private string newObjectType = string.Empty;

        public string Server { get; set; } = string.Empty;
        public string CompanyDB { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string SLDServer { get; set; } = string.Empty;
        public int language { get; set; }

        /// <summary>Always HANA: the database behind this stand-in takes the HANA form of the SQL.</summary>
        public BoDataServerTypes DbServerType
        {
            get { return BoDataServerTypes.dst_HANADB; }
            // The value set is ignored in this stub, unlike the DI API, where the server type set
            // before Connect chooses the kind of database server the connection is made to.
            set { }
        }

        public bool Connected
        {
            get { return Connection != null && Connection.State == System.Data.ConnectionState.Open; }
        }

        public string CompanyName
        {
            get { return Scalar("SELECT \"CompnyName\" FROM \"OADM\" ORDER BY 1 LIMIT 1") as string ?? string.Empty; }
        }

        public int UserSignature { get; private set; }

        public int Version
        {
            get { return Convert.ToInt32(Scalar("SELECT \"Version\" FROM \"CINF\" LIMIT 1") ?? 0); }
        }

        public string AttachMentPath
        {
            get { return Scalar("SELECT \"AttachPath\" FROM \"OADP\" LIMIT 1") as string ?? string.Empty; }
        }

        public string ExcelDocsPath
        {
            get { return Scalar("SELECT \"ExcelPath\" FROM \"OADP\" LIMIT 1") as string ?? string.Empty; }
        }

        /// <summary>Opens the database of SBO_DI_CONNECTION (CompanyDB, when empty, takes its name),
        /// applies the stand-in's schema when not yet applied and signs the user in.</summary>
        public int Connect()
        {
            try
            {
                if (Connected)
                {
                    return 0;
                }
                var builder = new NpgsqlConnectionStringBuilder(ConnectionString());
                Connection = new NpgsqlConnection(builder.ConnectionString);
                Connection.Open();
                Schema.Apply(Connection);
                // An empty UserName becomes manager here, and only the user code is looked up in
                // OUSR; Password, Server and SLDServer are not read in this stub, whereas the DI
                // API signs in to the named server with the given user name and password.
                string user = string.IsNullOrEmpty(UserName) ? "manager" : UserName;
                object sign = Scalar("SELECT \"USERID\" FROM \"OUSR\" WHERE \"USER_CODE\" = @p0", user);
                if (sign == null)
                {
                    Connection.Close();
                    Connection = null;
                    return SetError(-4008, "Invalid user name or password: " + user);
                }
                UserName = user;
                UserSignature = Convert.ToInt32(sign);
                if (string.IsNullOrEmpty(CompanyDB))
                {
                    CompanyDB = builder.Database;
                }
                ClearError();
                return 0;
            }
            catch (Exception e)
            {
                Connection = null;
                return SetError(-1, e.Message);
            }
        }

        /// <summary>Closes the connection; an open transaction is rolled back and the session's "#" tables dropped.</summary>
        public void Disconnect()
        {
            if (Connection != null)
            {
                if (Transaction != null)
                {
                    Transaction.Rollback();
                    Transaction = null;
                }
                // The session's local temporary tables ("#NAME"), kept as tables (Dialect), go with it.
                if (Connection.State == System.Data.ConnectionState.Open)
                    using (var command = new NpgsqlCommand("DO $$ DECLARE t text; BEGIN FOR t IN SELECT tablename FROM pg_tables WHERE schemaname = current_schema() AND tablename LIKE '#%' LOOP EXECUTE 'DROP TABLE ' || quote_ident(t); END LOOP; END $$", Connection))
                        command.ExecuteNonQuery();
                Connection.Close();
                Connection = null;
            }
        }

        internal static string ConnectionString()
        {
            string s = Environment.GetEnvironmentVariable("SBO_DI_CONNECTION");
            return string.IsNullOrEmpty(s) ? "Host=127.0.0.1;Username=postgres;Database=sbo" : s;
        }

        public dynamic GetBusinessObject(BoObjectTypes Object)
        {
            switch (Object)
            {
                case BoObjectTypes.BoRecordset: return new Recordset(this);
                case BoObjectTypes.BoBridge: return new SBObob(this);
                case BoObjectTypes.oUserTables: return new UserTablesMD(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                case BoObjectTypes.oUserKeys: return new UserKeysMD(this);
                case BoObjectTypes.oUserObjectsMD: return new UserObjectsMD(this);
                case BoObjectTypes.oItems: return new Items(this);
                case BoObjectTypes.oWarehouses: return new Warehouses(this);
                case BoObjectTypes.oItemGroups: return new ItemGroups(this);
                case BoObjectTypes.oBusinessPartners:
                case BoObjectTypes.oUsers:
                case BoObjectTypes.oEmployeesInfo:
                case BoObjectTypes.oCustomerEquipmentCards:
                case ClientMasterRecord.BatchNumberDetails:
                case ClientMasterRecord.SerialNumberDetails:
                case ClientMasterRecord.Activities:
                case ClientMasterRecord.UserDefaults:
                case ClientMasterRecord.DistributionRules: return new ClientMasterRecord(this, Object);
                case BlanketAgreements.ObjectType: return new BlanketAgreements(this);
                case BoObjectTypes.oProductTrees: return new ProductTrees(this);
                case BoObjectTypes.oProductionOrders: return new ProductionOrders(this);
                case BoObjectTypes.oStockTransfer:
                case BoObjectTypes.oStockTransferDraft:
                case BoObjectTypes.oInventoryTransferRequest: return new StockTransfer(this, Object);
                case BoObjectTypes.oMaterialRevaluation: return new MaterialRevaluation(this);
                case InventoryCountingDocument.Counting:
                case InventoryCountingDocument.Posting:
                case InventoryCountingDocument.OpeningBalance: return new InventoryCountingDocument(this, Object);
                case BoObjectTypes.oJournalEntries: return new JournalEntries(this);
                case BoObjectTypes.oChooseFromList: return new ChooseFromList(this);
                case BoObjectTypes.oUserPermissionTree: return new UserPermissionTree(this);
                case BoObjectTypes.oQueryCategories: return new QueryCategories(this);
                case BoObjectTypes.oUserQueries: return new UserQueries(this);
                case BoObjectTypes.oFormattedSearches: return new FormattedSearches(this);
                case BoObjectTypes.oInvoices:
                case BoObjectTypes.oQuotations:
                case BoObjectTypes.oCreditNotes:
                case BoObjectTypes.oDeliveryNotes:
                case BoObjectTypes.oReturns:
                case BoObjectTypes.oOrders:
                case BoObjectTypes.oPurchaseInvoices:
                case BoObjectTypes.oPurchaseCreditNotes:
                case BoObjectTypes.oPurchaseDeliveryNotes:
                case BoObjectTypes.oPurchaseReturns:
                case BoObjectTypes.oPurchaseOrders:
                case BoObjectTypes.oPurchaseQuotations:
                case BoObjectTypes.oPurchaseRequest:
                case BoObjectTypes.oInventoryGenEntry:
                case BoObjectTypes.oInventoryGenExit:
                case BoObjectTypes.oDrafts:
                case BoObjectTypes.oCorrectionInvoice:
                case BoObjectTypes.oCorrectionInvoiceReversal:
                case BoObjectTypes.oCorrectionPurchaseInvoice:
                case BoObjectTypes.oCorrectionPurchaseInvoiceReversal:
                    return new Documents(this, Object);
            }
            // Object types outside this switch throw here, while the DI API hands out a business
            // object for the object types of its BoObjectTypes enumeration.
            throw new COMException("Object type not supported by the DI stand-in: " + Object, -5002);
        }

        public CompanyService GetCompanyService()
        {
            return new CompanyService(this);
        }

        public bool InTransaction
        {
            get { return Transaction != null; }
        }

        public void StartTransaction()
        {
            RequireConnection();
            if (Transaction != null)
            {
                throw new COMException("A transaction is already active", -1);
            }
            Transaction = Connection.BeginTransaction();
        }

        public void EndTransaction(BoWfTransOpt endType)
        {
            if (Transaction == null)
            {
                throw new COMException("No active transaction", -1);
            }
            var t = Transaction;
            Transaction = null;
            if (endType == BoWfTransOpt.wf_Commit)
            {
                t.Commit();
            }
            else
            {
                t.Rollback();
            }
        }

        public int GetLastErrorCode()
        {
            return lastErrorCode;
        }

        public string GetLastErrorDescription()
        {
            return lastErrorDescription;
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = lastErrorCode;
            errMsg = lastErrorDescription;
        }

        public string GetNewObjectKey()
        {
            return newObjectKey;
        }

        internal void SetNewObject(string type, string key)
        {
            newObjectType = type;
            newObjectKey = key;
        }

        internal int SetError(int code, string description)
        {
            lastErrorCode = code;
            lastErrorDescription = description ?? string.Empty;
            return code;
        }

        internal void ClearError()
        {
            lastErrorCode = 0;
            lastErrorDescription = string.Empty;
        }

        internal void RequireConnection()
        {
            if (!Connected)
            {
                throw new COMException("The company is not connected", -1);
            }
        }

        /// <summary>Runs an action on the database as one step: inside the open transaction behind a
        /// savepoint (a failed step leaves the transaction usable, as on the ERP's server), else in a
        /// transaction of its own.</summary>
        internal T Step<T>(Func<NpgsqlCommandFactory, T> action)
        {
            // One connection serves the company: calls from other threads wait their turn.
            lock (stepLock)
            {
                return StepLocked(action);
            }
        }

        private readonly object stepLock = new object();

        private T StepLocked<T>(Func<NpgsqlCommandFactory, T> action)
        {
            RequireConnection();
            if (stepTransaction != null)
            {
                // A step within a step runs as part of it.
                return action(new NpgsqlCommandFactory(Connection, stepTransaction));
            }
            if (Transaction != null)
            {
                using (var sp = new NpgsqlCommand("SAVEPOINT di_step", Connection, Transaction)) sp.ExecuteNonQuery();
                stepTransaction = Transaction;
                try
                {
                    T r = action(new NpgsqlCommandFactory(Connection, Transaction));
                    using (var rel = new NpgsqlCommand("RELEASE SAVEPOINT di_step", Connection, Transaction)) rel.ExecuteNonQuery();
                    return r;
                }
                catch
                {
                    using (var rb = new NpgsqlCommand("ROLLBACK TO SAVEPOINT di_step", Connection, Transaction)) rb.ExecuteNonQuery();
                    throw;
                }
                finally
                {
                    stepTransaction = null;
                }
            }
            using (var tx = Connection.BeginTransaction())
            {
                stepTransaction = tx;
                try
                {
                    T r = action(new NpgsqlCommandFactory(Connection, tx));
                    tx.Commit();
                    return r;
                }
                finally
                {
                    stepTransaction = null;
                }
            }
        }

        /// <summary>Runs a step of a DI object's Add/Update/Remove: 0 when done, else the error code
        /// (last error set), as the DI API returns.</summary>
        internal int Run(Action<NpgsqlCommandFactory> action)
        {
            try
            {
                Step(f => { action(f); return 0; });
                ClearError();
                return 0;
            }
            catch (DiException e)
            {
                return SetError(e.Code, e.Message);
            }
            catch (PostgresException e)
            {
                return SetError(e.SqlState == "23505" ? -2035 : -1, e.MessageText);
            }
            catch (Exception e)
            {
                return SetError(-1, e.Message);
            }
        }

        internal object Scalar(string sql, params object[] values)
        {
            if (!Connected)
            {
                return null;
            }
            return Step(f =>
            {
                using (var cmd = f.Create(sql, values))
                {
                    object o = cmd.ExecuteScalar();
                    return o is DBNull ? null : o;
                }
            });
        }
    }

    /// <summary>Makes commands on the company's connection and transaction; values go as
    /// parameters @p0, @p1, ...</summary>
    internal sealed class NpgsqlCommandFactory
    {
        private readonly NpgsqlConnection connection;
        private readonly NpgsqlTransaction transaction;

        internal NpgsqlCommandFactory(NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        internal NpgsqlCommand Create(string sql, params object[] values)
        {
            var cmd = new NpgsqlCommand(sql, connection, transaction);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        internal int Execute(string sql, params object[] values)
        {
            using (var cmd = Create(sql, values)) return cmd.ExecuteNonQuery();
        }

        internal object Scalar(string sql, params object[] values)
        {
            using (var cmd = Create(sql, values))
            {
                object o = cmd.ExecuteScalar();
                return o is DBNull ? null : o;
            }
        }
    }

    /// <summary>An error of a DI object's operation, with the DI error code.</summary>
    internal sealed class DiException : Exception
    {
        internal int Code { get; }

        internal DiException(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
