/*
 * Sets up the series configuration form when it loads. InitializeForm freezes the form, creates a
 * SeriesConfigurationManager, initializes it and then hands it the form to fill in. Any exception
 * is registered and shown through ExceptionHandler rather than passed to the caller. The finally
 * block shows and unfreezes the form whether or not setup succeeded. The nested Controls and
 * DataSources classes hold only empty constructors.
 */
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SeriesConfiguration
{
    /// <summary>
    /// The attribute ties this initializer to the form id and XML layout path, and lists the
    /// Scheduling and BetaVersion licence types as requirements.
    /// </summary>
    [LoadForm("DORBEFEN_SrsConf", "UI/Forms/Custom/SeriesConfiguration/SeriesConfigurationForm.xml", new[] { "DORBEFEN_SrsConf" }, RequiredLicenceType.Scheduling, RequiredLicenceType.BetaVersion)]
    internal class SeriesConfigurationForm : AbstractFormInitializer
    {
        public SeriesConfigurationForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the manager adds content; the
                // matching Freeze(false) sits in finally, so it runs even when setup throws.
                form.Freeze(true);
                var sequenceManager = new SeriesConfigurationManager();
                sequenceManager.Initialize(string.Empty);
                sequenceManager.InitializeForm(form);
            }
            catch (Exception e)
            {
                // Because the error is handled here, the caller never sees it, and the finally
                // block still shows the form, which may be only partly filled.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class Series
            {
                public Series()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Series
                {
                    public Series()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }
        }
    }
}
