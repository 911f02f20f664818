/*
 * Runs every health-check test found by reflection and lists the failed ones in a matrix.
 * InitializeForm fills the table through ExecuteHealthCheckTests, then starts a background thread
 * that enlarges the form to at least its original XML size. ExecuteHealthCheckTests gets its tests
 * from GetHealthCheckTest, runs each one, writes one data-table row per failure with a type label
 * from GetType, and loads the matrix. A test that throws is reported in the status bar, and the
 * rest still run. Being public and static, ExecuteHealthCheckTests can be called again on an open
 * form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Forms.Custom.HealthCheck
{
	[LoadForm("UI/Forms/Custom/HealthCheck/DORBEFEN_HealthCheckForm.xml", new[] { "DORBEFEN_HltChck" }, RequiredLicenceType.Basic, RequiredLicenceType.Basic)]
	class HealthCheckForm : AbstractFormInitializer
	{
		public HealthCheckForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			

			ExecuteHealthCheckTests(form);

			// The resize runs on a separate thread after a 10 ms pause, so InitializeForm does not
			// wait for it, and any exception there is swallowed. Height and width are each raised
			// to originalXmlHeight or originalXmlWidth when smaller and never reduced; e.g. a
			// height of 300 against an original of 400 becomes 400.
			var thread = new System.Threading.Thread(() =>
			{
				try
				{
					System.Threading.Thread.Sleep(10);

					form.Freeze(true);
					var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
					var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

					form.Resize(w, h);

					form.Freeze(false);
				}
				catch
				{
				}
				
			});



			thread.Start();
		}

		public static void ExecuteHealthCheckTests(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(true);
				var table = form.DataSources.DataTables.Item("TstRslData");
				var mtx = form.Items.Item("TstRslMtx").Specific as SAPbouiCOM.Matrix;

				// Clearing first means a repeated run shows only the current results.
				table.Rows.Clear();

				try
				{
					var tests = GetHealthCheckTest();
					// index counts rows added, not tests run, so passed tests leave no gaps; e.g.
					// a third test failing after two passes writes to row 0.
					int index = 0;
					foreach (var test in tests)
					{
						try
						{
							var testData = test.Run();
							if (!testData.Passed)
							{
								table.Rows.Add();
								table.SetValue("TestName", index, testData.TestName);
								table.SetValue("Type", index, GetType(testData.Type));
								table.SetValue("AdditiInfo", index, testData.AdditionalInformation);
								table.SetValue("DocumentLink", index, testData.DocumentationLink);
								table.SetValue("ObjectType", index, testData.ObjectType);
								table.SetValue("ObjectCode", index, testData.ObjectCode);
								index++;
							}
						}
						catch (Exception ex)
						{
							CylaLia.Core.Exceptions.ExceptionHandler.ShowErrorInStatusBar("Health Check Test exception (" + test.GetType().Name + ") :" + ex.Message);
						}
					}
					// This runs once after the loop, even when no test failed, so an empty table
					// leaves the matrix empty.
					mtx.LoadFromDataSourceEx();
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.ShowErrorInStatusBar("Trouble fill data table in Health Check" + ex.Message);
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		// This static overload hides object.GetType for unqualified calls in this class. Any
		// TestType value other than the three listed falls back to the Information label.
		private static string GetType(CylaLia.ProcessForce.Tools.HealthCheck.TestType type)
		{
			switch (type)
			{
				case Tools.HealthCheck.TestType.Information:
					return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Information");
				case Tools.HealthCheck.TestType.Warning:
					return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Warning");
				case Tools.HealthCheck.TestType.Error:
					return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Error");
				default:
					return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Information");
			}
		}

		private static List<CylaLia.ProcessForce.Tools.HealthCheck.CustomHealthCheckTest> GetHealthCheckTest()
		{
			// GetCallingAssembly gives the assembly of the method that called this one. Types
			// qualify by namespace prefix, so tests in sub-namespaces count as well.
			var assembly = System.Reflection.Assembly.GetCallingAssembly();
			List<Type> allTypes = new List<Type>();
			List<CylaLia.ProcessForce.Tools.HealthCheck.CustomHealthCheckTest> objects = new List<Tools.HealthCheck.CustomHealthCheckTest>();
			foreach (Type t in assembly.GetTypes())
			{
				if (t.Namespace != null && t.Namespace.StartsWith("CylaLia.ProcessForce.Tools.HealthCheck.Tests"))
				{
					allTypes.Add(t);
				}
			}

			foreach (Type type in allTypes)
			{
				if (type.IsSubclassOf(typeof(CylaLia.ProcessForce.Tools.HealthCheck.CustomHealthCheckTest)))
				{

					// Each qualifying type needs a public parameterless constructor. Otherwise
					// GetConstructor returns null and this call throws, which ends the run in
					// ExecuteHealthCheckTests' outer catch with the table already cleared and the
					// matrix not reloaded.
					CylaLia.ProcessForce.Tools.HealthCheck.CustomHealthCheckTest test = type.GetConstructor(new Type[] { }).Invoke(new object[] { }) as CylaLia.ProcessForce.Tools.HealthCheck.CustomHealthCheckTest;
					objects.Add(test);

				}
			}
			return objects;
		}
	}
}
