/*
 * Runs every health-check test class found by reflection and lists the failing ones in the form's
 * matrix. InitializeForm fills the grid through ExecuteHealthCheckTests, then resizes the form on
 * a background thread. ExecuteHealthCheckTests clears the "TstRslData" table and runs each test
 * built by GetHealthCheckTest. It writes one row per failure, with a translated type label from
 * GetType, and reloads the "TstRslMtx" matrix from the table. All of this happens while the form
 * is frozen, between start and end status-bar messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.HealthCheck;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.HealthCheck
{
    [LoadForm(
        "HealthCheckForm",
        "UI/Forms/Custom/HealthCheck/DORBEFEN_HealthCheckForm.xml",
        new[] { "DORBEFEN_HltChck" },
        RequiredLicenceType.Small_Medium_Begin,
        RequiredLicenceType.Small_Medium_Begin
    )]
    internal class HealthCheckForm : AbstractFormInitializer
    {
        #region Constructor

        public HealthCheckForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        // The resize waits 10 ms on its own thread, and any exception it raises is swallowed so it
        // never reaches the caller.
        public override void InitializeForm(Form form)
        {
            Form frm = form;
            ExecuteHealthCheckTests(frm);

            new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    frm.Freeze(true);
                    // Dimensions only grow. A height of 300 with originalXmlHeight 400 becomes
                    // 400, while a height of 500 stays 500.
                    int height = frm.Height < originalXmlHeight ? originalXmlHeight : frm.Height;
                    int width = frm.Width < originalXmlWidth ? originalXmlWidth : frm.Width;
                    frm.Resize(width, height);
                    frm.Freeze(false);
                }
                catch { }
            }).Start();
        }

        public static void ExecuteHealthCheckTests(Form form) 
        {
            DataTable t;
            Matrix m;

            try
            {
                
                form.Freeze(true);

                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HealthCheckInProgress"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                

                t = form.DataSources.DataTables.Item("TstRslData");
                m = form.Items.Item("TstRslMtx").Specific as Matrix;

                t.Rows.Clear();

                try
                {

                    List<CustomHealthCheckTest> tests = GetHealthCheckTest();
                    // i counts only failures and is the index of the next row. If test A passes
                    // and B and C fail, B lands in row 0 and C in row 1.
                    int i = 0;
                    foreach (var test in tests)
                    {
                        try
                        {
                            TestData passed = test.Run();
                            if (!passed.Passed)
                            {
                                t.Rows.Add();
                                t.SetValue("TestName", i, passed.TestName);
                                t.SetValue("Type", i, GetType(passed.Type));
                                t.SetValue("AdditiInfo", i, string.Join("; ", passed.AdditionalInformation));
                                t.SetValue("DocumentLink", i, passed.DocumentationLink);
                                t.SetValue("ObjectType", i, passed.ObjectType);
                                t.SetValue("ObjectCode", i, passed.ObjectCode);
                                i++;

                            }
                        }
                        catch (Exception ex)
                        {
                            // If the throw came after Rows.Add, a partly filled row sits at i and
                            // is removed here, so the row count stays equal to i. If Run itself
                            // threw, no row exists and nothing is removed.
                            if (t.Rows.Count > i)
                                t.Rows.Remove(i);
                            CylaLia.Core.Exceptions.ExceptionHandler.ShowErrorInStatusBar($"Health Check Test exception ({test.GetType().Name}) :{ex.Message}");
                        }

                    }

                    // The matrix shows the new rows only after this reload from the data table.
                    m.LoadFromDataSourceEx(true);

                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.ShowErrorInStatusBar($"Trouble fill data table in Health Check{e.Message}");
                }
            }
            finally
            {
                // This runs even after a failure, so the completion message always appears and the
                // form is never left frozen.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HealthCheckCompleted"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                form.Freeze(false);
            }
        }

        // Unknown values get the same label as Information.
        private static string GetType(TestType type)
        {
            switch (type)
            {
                case TestType.Information :
                    return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Information");
                case TestType.Warning:
                    return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Warning");
                case TestType.Error:
                    return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Error");
                default:
                    return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Information");
            }
        }

        // The namespace match uses StartsWith, so sub-namespaces count too. Only
        // CustomHealthCheckTest subclasses are built, through a public parameterless constructor.
        // A subclass lacking one makes GetConstructor return null and the call throw, which loses
        // the whole list.
        private static List<CustomHealthCheckTest> GetHealthCheckTest()
        {
            List<Type> objTypes = new List<Type>();
            var tests = new List<CustomHealthCheckTest>();
            foreach (Type type in
                Assembly.GetCallingAssembly().GetTypes()
                .Where(p => p.Namespace != null && p.Namespace.StartsWith("CylaLia.ProcessForce.Tools.HealthCheck.Tests")))
            {
                objTypes.Add(type);
            }

            foreach (Type type in objTypes)
            {
                if (type.IsSubclassOf(typeof(CustomHealthCheckTest)))
                {
                    CustomHealthCheckTest test = type.GetConstructor(new Type[] { }).Invoke(new object[] { }) as CustomHealthCheckTest;
                    tests.Add(test);
                }
            }

            return tests;
        }
        #endregion
    }
}
