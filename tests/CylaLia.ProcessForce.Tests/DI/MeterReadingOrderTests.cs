/*
 * Checks the upgrade action that fills U_ReadingsOrder against readings written through the real
 * UDO. The test rebuilds its own database and points SBO_DI_CONNECTION at it. It then connects a
 * DI Company and registers that company with ConnectionHolder. Through DI it creates the document
 * table and its two fields, then a UDO with logging into DORBEFEN_AMRD. It adds two open readings
 * through the general service and closes only the second. Finally it loads the action by name,
 * runs it and reads both rows back with plain SQL.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.DI
{
    /// <summary>
    /// 001's upgrade action UpdatePM_MetReading_ReadingsOrder numbers the closed meter readings by
    /// the first instance of their log (the UDO's log table "@DORBEFEN_AMRD") in which they were
    /// closed. The readings are added and closed through the UDO's general service, as the add-on
    /// does, on a database of its own.
    /// </summary>
    public class MeterReadingOrderTests
    {
        /// <summary>
        /// Holds no database name: Scalar appends one, so the same helper reaches "postgres" to
        /// drop and create, and the test database to check.
        /// </summary>
        private const string Server = "Host=127.0.0.1;Username=postgres";
        private const string DatabaseName = "sbo_test_di_log";

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row, or
        /// null when there is no row.
        /// </summary>
        private static object Scalar(string database, string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Every DI call returns 0 on success; any other code fails the test with the company's
        /// last error text.
        /// </summary>
        private static void Check(Company company, int code)
        {
            Assert.True(code == 0, company.GetLastErrorDescription());
        }

        [Fact]
        public void AClosedReadingIsNumberedAndAnOpenOneIsNot()
        {
            // WITH (FORCE) closes sessions still attached to the database, such as a connection
            // left from an earlier run, so the drop doesn't fail.
            Scalar("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Scalar("postgres", "CREATE DATABASE " + DatabaseName);
            // Set before the Company is created and connected, so the later Connect call follows
            // the new database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            // No UI application is passed, only the DI company; the action is later run with a
            // null argument as well.
            ConnectionHolder.Initialize(null, company);

            dynamic table = company.GetBusinessObject(BoObjectTypes.oUserTables);
            // The table is created under its bare name, while the fields and the SQL below address
            // it with the "@" prefix.
            table.TableName = "DORBEFEN_OMRD";
            table.TableDescription = "Meter readings";
            table.TableType = BoUTBTableType.bott_Document;
            Check(company, table.Add());
            foreach (var name in new[] { "Status", "ReadingsOrder" })
            {
                dynamic field = company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "@DORBEFEN_OMRD";
                field.Name = name;
                field.Description = name;
                // Status is alphanumeric and ReadingsOrder numeric; both are read later as
                // U_Status and U_ReadingsOrder.
                field.Type = name == "Status" ? BoFieldTypes.db_Alpha : BoFieldTypes.db_Numeric;
                Check(company, field.Add());
            }
            dynamic udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            udo.Code = "DORBEFEN_OMRD";
            udo.TableName = "DORBEFEN_OMRD";
            udo.ObjectType = BoUDOObjType.boud_Document;
            // Logging is switched on, so the Update below leaves a log instance for the closed
            // reading.
            udo.CanLog = BoYesNoEnum.tYES;
            udo.LogTableName = "DORBEFEN_AMRD";
            Check(company, udo.Add());

            GeneralService service = company.GetCompanyService().GetGeneralService("DORBEFEN_OMRD");
            var keys = new object[2];
            // Both readings start as "OP", and keys keeps their DocEntry values: keys[0] stays
            // open and keys[1] is closed below.
            for (int i = 0; i < 2; i++)
            {
                GeneralData reading = service.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                reading.SetProperty("U_Status", "OP");
                keys[i] = service.Add(reading).GetProperty("DocEntry");
            }
            // The second reading is fetched by DocEntry, its status is changed from "OP" to "CL",
            // and it is saved through the service.
            GeneralDataParams key = service.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
            key.SetProperty("DocEntry", keys[1]);
            GeneralData closed = service.GetByParams(key);
            closed.SetProperty("U_Status", "CL");
            service.Update(closed);

            // The action is found by full name in the assembly that holds ShiftTable; GetType(...,
            // true) throws if the name is absent, and Activator's true allows a non-public
            // constructor.
            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.UpdatePM_MetReading_ReadingsOrder", true);
            ((SetupCustomAction)Activator.CreateInstance(type, true)).Run(null);

            // With one closed reading, its number is 1.
            Assert.Equal(1, Convert.ToInt32(Scalar(DatabaseName, @"SELECT ""U_ReadingsOrder"" FROM ""@DORBEFEN_OMRD"" WHERE ""DocEntry"" = " + keys[1])));
            // COALESCE maps a NULL order to 0, so an open reading passes whether it was left NULL
            // or set to 0.
            Assert.Equal(0, Convert.ToInt32(Scalar(DatabaseName, @"SELECT COALESCE(""U_ReadingsOrder"", 0) FROM ""@DORBEFEN_OMRD"" WHERE ""DocEntry"" = " + keys[0])));
        }
    }
}
