/*
 * Prepares a freshly opened batch template form: it binds the form's user-defined fields from a
 * new batch template document, writes default values into the header data source and activates one
 * item. The whole setup runs while the form is frozen. Any failure is shown on the status bar
 * instead of being thrown.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryCategory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTemplate
{
    /// <summary>
    /// The form loads under form type "DORBEFEN_68" and needs either of the two licence types listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/BatchTemplate/DORBEFEN_BatchTemplateForm.xml", new string[] { "DORBEFEN_68" }, RequiredLicenceType.DocumentManagement, RequiredLicenceType.ProcessForce)]
    internal class BatchTemplateForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public BatchTemplateForm(Application application)
          : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                form.PaneLevel = 1;

                // The user fields are laid out from an empty batch template document built by the
                // factory, so no existing record is read here.
                UDFInitializator.InitializeUserFields((IUDOBean)(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate), ref form);

                DBDataSource dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");

                // Row 0 of this data source holds the header record; both the plain and the U_Supp
                // fields start with an ISO-style date format and a counter of zero.
                dataSource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_Counter", 0, "0");
                dataSource.SetValue("U_SuppDateFormat", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_SuppCounter", 0, "0");

                // Clicking "Dst" runs last, after the defaults are in place.
                form.Items.Item("Dst").Click();
            }
            catch (Exception ex)
            {
                // The exception message fills the placeholder of the localized error text.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchTemplate_FormInitError", new object[]
          {
            ex.Message
          });
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when initialization
                // fails.
                form.Freeze(false);
            }
        }

        // The nested classes here and below only have empty constructors and hold no data.
        internal class Controls
        {
            public Controls()
            {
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
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
