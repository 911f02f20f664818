/*
 * Fills the health check form with the results of every failing health check test found by
 * reflection in the calling assembly's CylaLia.ProcessForce.Tools.HealthCheck.Tests namespaces.
 * InitializeForm first runs ExecuteHealthCheckTests on the current thread. That method gets test
 * instances from GetHealthCheckTest, runs each one, writes one data table row per failure with a
 * type label from GetType, and then reloads the TstRslMtx matrix once. A background thread then
 * resizes the form so it is no smaller than originalXmlWidth by originalXmlHeight.
 * ExecuteHealthCheckTests is public and static and clears old rows first, so it can be run again
 * on an open form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.HealthCheck;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.HealthCheck
{
    [LoadForm("HealthCheckForm", "UI/Forms/Custom/HealthCheck/DORBEFEN_HealthCheckForm.xml",
        new[] { "DORBEFEN_HltChck" }, RequiredLicenceType.CoreFunctions,
        RequiredLicenceType.CoreFunctions)]
    class HealthCheckForm : AbstractFormInitializer
    {
        public HealthCheckForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            var executeHealthCheck = form;
            ExecuteHealthCheckTests(executeHealthCheck);
            // The resize runs on a new thread after a 10 ms sleep, between Freeze(true) and
            // Freeze(false); any exception raised there is discarded and never reaches the caller.
            new Thread(delegate ()
            {
                try
                {
                    Thread.Sleep(10);
                    executeHealthCheck.Freeze(true);
                    // Each dimension is raised to at least its original value but never reduced: a
                    // height of 300 with originalXmlHeight 400 becomes 400, while a height of 500
                    // stays 500.
                    var height = executeHealthCheck.Height < originalXmlHeight ? originalXmlHeight : executeHealthCheck.Height;
                    var width = executeHealthCheck.Width < originalXmlWidth ? originalXmlWidth : executeHealthCheck.Width;
                    executeHealthCheck.Resize(width, height);
                    executeHealthCheck.Freeze(false);
                }
                catch
                {
                }
            }).Start();
        }

        public static void ExecuteHealthCheckTests(Form form)
        {
            try
            {
                form.Freeze(true);
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_HealthCheckInProgress"), BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Success);
                // TstRslData and TstRslMtx must exist on the form; a failure in these two lookups
                // is outside the inner catch, so it propagates after the finally block resets the
                // status bar and unfreezes the form.
                var dataTable = form.DataSources.DataTables.Item("TstRslData");
                var matrix = form.Items.Item("TstRslMtx").Specific as Matrix;
                // Clearing first makes a rerun replace the previous results rather than append to
                // them.
                dataTable.Rows.Clear();
                try
                {
                    var testsList = GetHealthCheckTest();
                    // rowIndex advances only when a row is added, so it always points at the
                    // newest row: if test A passes and tests B and C fail, B fills row 0 and C
                    // fills row 1.
                    var rowIndex = 0;
                    foreach (var heath in testsList)
                        try
                        {
                            // A test that throws is reported in the status bar with its class name
                            // and skipped; the loop continues with the next test.
                            var data = heath.Run();
                            if (!data.Passed)
                            {
                                dataTable.Rows.Add(1);
                                dataTable.SetValue("TestName", rowIndex, data.TestName);
                                dataTable.SetValue("Type", rowIndex, GetType(data.Type));
                                // AdditionalInformation entries are joined with "; ", so ["a",
                                // "b"] becomes "a; b".
                                dataTable.SetValue("AdditiInfo", rowIndex, string.Join("; ", data.AdditionalInformation));
                                dataTable.SetValue("DocumentLink", rowIndex, data.DocumentationLink);
                                dataTable.SetValue("ObjectType", rowIndex, data.ObjectType);
                                dataTable.SetValue("ObjectCode", rowIndex, data.ObjectCode);
                                rowIndex++;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.ShowErrorInStatusBar($"Health Check Test exception ({heath.GetType().Name}) :{ex.Message}");
                        }

                    // The matrix is reloaded from the data table only once, after all tests have
                    // run.
                    matrix.LoadFromDataSourceEx(true);
                }
                catch (Exception ex)
                {
                    // Reached when test discovery or the matrix reload throws; no further tests
                    // run after that point.
                    ExceptionHandler.ShowErrorInStatusBar($"Trouble fill data table in Health Check{ex.Message}");
                }
            }
            finally
            {
                // The completion message and the unfreeze run even when an exception escapes, so
                // the form is not left frozen.
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_HealthCheckCompleted"), BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Success);
                form.Freeze(false);
            }
        }

        // Maps a test type to its translated label; any value other than the three listed falls
        // back to the Information label.
        private static string GetType(TestType type)
        {
            switch (type)
            {
                case TestType.Information:
                    return Translation.GetTranslatedMessage("DORBEFEN_Information");
                case TestType.Warning:
                    return Translation.GetTranslatedMessage("DORBEFEN_Warning");
                case TestType.Error:
                    return Translation.GetTranslatedMessage("DORBEFEN_Error");
                default:
                    return Translation.GetTranslatedMessage("DORBEFEN_Information");
            }
        }

        private static List<CustomHealthCheckTest> GetHealthCheckTest()
        {
            var types = new List<Type>();
            var testsList = new List<CustomHealthCheckTest>();
            // StartsWith also matches nested namespaces below Tests; the types are kept in
            // whatever order GetTypes returns them.
            foreach (var type in Assembly.GetCallingAssembly().GetTypes().Where(p => p.Namespace != null && p.Namespace.StartsWith("CylaLia.ProcessForce.Tools.HealthCheck.Tests")))
            {
                types.Add(type);
            }

            foreach (var test in types)
            {
                // IsSubclassOf excludes CustomHealthCheckTest itself. Each matching type needs a
                // public parameterless constructor. If creating an instance fails, the exception
                // reaches the outer catch in ExecuteHealthCheckTests, no tests run, and the matrix
                // is not reloaded.
                if (test.IsSubclassOf(typeof(CustomHealthCheckTest)))
                {
                    var item = test.GetConstructor(new Type[] { }).Invoke(new object[] { }) as CustomHealthCheckTest;
                    testsList.Add(item);
                }
            }

            return testsList;
        }
    }
}
