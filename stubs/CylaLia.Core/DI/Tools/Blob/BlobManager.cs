// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the labels
// screen's file buttons): a file kept in the database against a record. It is one row of the blob objects
// table that 001 installs (BlobObjectsTable, "@DORBEFEN_BLOB", a judgement: no file names it): U_TableCode
// the record's code, U_TableName its table, U_FileName the file's path as chosen, U_FileData its bytes as
// base64 text (the field is a memo). The rows go through the framework's record set (values as parameters).
using System;
using System.IO;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools.Blob
{
    public static class BlobManager
    {
        private const string Table = "@DORBEFEN_BLOB";

        /// <summary>Stores the file as the record's file, in place of the one stored before.</summary>
        public static void LoadBlobFromFile(string token, global::SAPbobsCOM.Company company, string code, string tableName, string filePath)
        {
            string data = Convert.ToBase64String(File.ReadAllBytes(filePath));
            string rowCode = new CodeGenerator(Table).GenerateCode(token);
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("DELETE FROM \"" + Table + "\" WHERE \"U_TableCode\" = @p0 AND \"U_TableName\" = @p1", code, tableName);
                rs.DoQuery("INSERT INTO \"" + Table + "\" (\"Code\", \"Name\", \"U_TableCode\", \"U_TableName\", \"U_FileName\", \"U_FileData\") VALUES (@p0, @p0, @p1, @p2, @p3, @p4)",
                    rowCode, code, tableName, filePath, data);
            }
        }

        /// <summary>The bytes of the record's file; null when none is stored.</summary>
        public static byte[] GetBlobData(string token, global::SAPbobsCOM.Company company, string code, string tableName)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"U_FileData\" FROM \"" + Table + "\" WHERE \"U_TableCode\" = @p0 AND \"U_TableName\" = @p1", code, tableName);
                return rs.RecordCount == 0 ? null : Convert.FromBase64String(Convert.ToString(rs.Fields.Item(0).Value));
            }
        }

        public static void SaveBlobToFile(string filePath, byte[] data)
        {
            File.WriteAllBytes(filePath, data);
        }
    }
}
