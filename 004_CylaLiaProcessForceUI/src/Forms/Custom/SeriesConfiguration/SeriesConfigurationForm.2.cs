/*
 * Sets up the series configuration form inside a freeze. A SeriesConfigurationManager is created,
 * initialized with an empty string and then given the form. Any exception is passed to the shared
 * handler, and the form is always shown and unfrozen afterwards.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SeriesConfiguration
{
    [LoadForm("UI/Forms/Custom/SeriesConfiguration/SeriesConfigurationForm.xml", new[] {"DORBEFEN_SrsConf"})]
	internal class SeriesConfigurationForm : AbstractFormInitializer
	{
		public SeriesConfigurationForm(Application application) : base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				var s = new SeriesConfigurationManager();
                s.Initialize(string.Empty);
                s.InitializeForm(form);
			}
			catch (Exception e)
			{
				Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				form.Visible = true;
				form.Freeze(false);
			}
		}

		// Controls and DataSources contain only empty nested classes, so they add no members.
		internal class Controls
		{
			internal class Series
			{
				internal class Columns
				{
				}
			}
		}

		internal class DataSources
		{
			internal class DataTables
			{
				internal class Series
				{
					internal class Columns
					{
					}
				}
			}
		}
	}
}
