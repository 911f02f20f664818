// Stand-in for the ERP's DI API (SAPbobsCOM): applies schema.sql (the client's standard tables and
// the functions PostgreSQL lacks) to the company database when it is not yet applied.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Npgsql;

namespace SAPbobsCOM
{
    internal static class Schema
    {
        internal static void Apply(NpgsqlConnection connection)
        {
            string sql;
            using (var s = typeof(Schema).Assembly.GetManifestResourceStream("SAPbobsCOM.schema.sql"))
            using (var r = new StreamReader(s, Encoding.UTF8))
            {
                sql = r.ReadToEnd();
            }
            string hash;
            using (var sha = SHA1.Create())
            {
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(sql))).Replace("-", "");
            }
            // One connection at a time applies it (others wait, then find it applied).
            using (var tx = connection.BeginTransaction())
            {
                using (var cmd = new NpgsqlCommand("SELECT pg_advisory_xact_lock(727274)", connection, tx))
                {
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = new NpgsqlCommand("CREATE TABLE IF NOT EXISTS \"DI_SCHEMA\" (\"Hash\" varchar(64) PRIMARY KEY)", connection, tx))
                {
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = new NpgsqlCommand("SELECT COUNT(*) FROM \"DI_SCHEMA\" WHERE \"Hash\" = @h", connection, tx))
                {
                    cmd.Parameters.AddWithValue("h", hash);
                    if (Convert.ToInt64(cmd.ExecuteScalar()) > 0)
                    {
                        tx.Commit();
                        return;
                    }
                }
                using (var cmd = new NpgsqlCommand(sql, connection, tx))
                {
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = new NpgsqlCommand("DELETE FROM \"DI_SCHEMA\"; INSERT INTO \"DI_SCHEMA\" VALUES (@h)", connection, tx))
                {
                    cmd.Parameters.AddWithValue("h", hash);
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }
    }
}
