/*
 * Fails an error-level health check when the version stored in U_DbVer of @DORBEFEN_CONFIG is
 * lower than the version ProcessForceVersionSettings requires.
 */
using System;
using System.Linq;

using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    [Log]
    public class DatabaseVersionTest : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            try
            {
                TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_DBVersionTest"), TestType.Error, "https://wiki.example/display/PFINT/Database+Version");

                var dbVersionStr = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DbVer");
                double dbVersion;
                // The TryParse result is ignored. A missing or unparseable value leaves dbVersion
                // at 0, which fails against any positive required version. Invariant culture makes
                // "2.5" parse the same in every locale.
                double.TryParse(dbVersionStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dbVersion);

                TestData.Passed = true;
                if (dbVersion < ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion)
                {
                    TestData.Passed = false;
                    // The message shows the raw stored string, not the parsed number.
                    TestData.AdditionalInformation.Add(string.Format(Translation.GetTranslatedMessage("DORBEFEN_DbVersionMismatch"), dbVersionStr, ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion));
                    TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_DataBaseVersionNotSupported"));
                }
                return TestData;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows while keeping the original stack trace.
                throw;
            }
        }
    }
}
