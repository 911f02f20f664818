/*
 * Sets up the batch template form when it is first loaded. It freezes drawing, selects pane 1, and
 * passes a freshly created batch template document to the user field initializer. It then writes
 * default date formats and counters into the header data source and clicks the Dst item. Any
 * exception is shown on the status bar instead of being rethrown, and the freeze is released in
 * every case. The nested partial classes only declare empty constructors.
 */
using CylaLia.Core.UI.Forms;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.ChooseFromLists;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.ChooseFromLists;
using CylaLia.ProcessForce.Models;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.BatchTemplate.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTemplate
{
    [LoadForm("DORBEFEN_BatchTemplate", @"UI/Forms/Custom/BatchTemplate/DORBEFEN_BatchTemplateForm.xml", new string[] { "DORBEFEN_68" }, RequiredLicenceType.Cpp, RequiredLicenceType.MasterData)]
    internal partial class BatchTemplateForm : AbstractFormInitializer
    {
        #region Constructors

        public BatchTemplateForm(Application application)
            : base(application)
        {
        }
        #endregion Constructors

        #region Methods

        // Each step runs inside the try, so a failure stops the remaining steps, but the form
        // still opens with whatever was already applied.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first keeps the form from redrawing after each of the following
                // changes.
                form.Freeze(true);
                // Selects pane 1 so only the items placed on that pane are shown when the form
                // opens.
                form.PaneLevel = 1;

                // The as cast gives null, not an exception, if the factory returns an object that
                // is not an IBatchTemplate.
                IBatchTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBTM) as IBatchTemplate;

                // The form is passed by reference, so the initializer may replace the form object
                // that the later steps use.
                UDFInitializator.InitializeUserFields(document, ref form);

                DBDataSource dbDataSourceTemplate = form.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                // The item and supplier batch settings each start with a year-month-day date
                // format and a counter of 0, written to row 0 of the @DORBEFEN_OBTM header.
                dbDataSourceTemplate.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                dbDataSourceTemplate.SetValue("U_Counter", 0, "0");
                dbDataSourceTemplate.SetValue("U_SuppDateFormat", 0, "yyyy-MM-dd");
                dbDataSourceTemplate.SetValue("U_SuppCounter", 0, "0");
                // The click is made while the form is still frozen, after the defaults are already
                // in the data source.
                form.Items.Item("Dst").Click();
            }
            catch (Exception ex)
            {
                // The exception is consumed here, so the caller never learns that initialization
                // failed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchTemplate_FormInitError", ex.Message);
            }
            finally
            {
                // Without this the form would stay frozen and stop redrawing whenever any step
                // above threw.
                form.Freeze(false);
            }
        }

        #endregion Methods

        #region Nested Classes

        internal partial class Controls
        {
            #region Constructors

            /// <summary>
            /// Partial nested class whose shown part holds only an empty public constructor. The
            /// same holds for the DataSources, DataTables, DbDataSources, UserDataSources and
            /// ChooseFromLists classes below.
            /// </summary>
            public Controls()
            {
            }

            #endregion Constructors
        }

        internal partial class DataSources
        {
            #region Constructors

            public DataSources()
            {
            }

            #endregion Constructors

            #region Nested Classes

            internal partial class DataTables
            {
                #region Constructors

                public DataTables()
                {
                }

                #endregion Constructors
            }

            internal partial class DbDataSources
            {
                #region Constructors

                public DbDataSources()
                {
                }

                #endregion Constructors
            }

            internal partial class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                {
                }

                #endregion Constructors
            }

            #endregion Nested Classes
        }

        internal partial class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            {
            }

            #endregion Constructors
        }

        #endregion Nested Classes
    }
}
