/*
 * Prepares the resources-accounting form when it loads: it shows one of two account-code columns
 * depending on a company setting, then fills the grid with one titled row per account property of
 * a resources-accounting document. Grid changes run while the form is frozen, and the form is made
 * visible at the end even if setup fails. A background thread then resizes the form so it is no
 * smaller than its original size.
 */
using System;
using System.Reflection;
using System.Threading;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using SAPbouiCOM;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting
{
    [LoadForm("DORBEFEN_ORAC", "UI/Forms/Custom/ResourcesAccounting/DORBEFEN_ResourcesAccountingForm.xml", new string[] { "DORBEFEN_ORAC" }, RequiredLicenceType.CCU, RequiredLicenceType.CPPU)]
    internal class ResourcesAccountingForm : AbstractFormInitializer
    {
        public ResourcesAccountingForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Lets the finally block unfreeze only if Freeze(true) actually ran, so a failure
            // before freezing does not call Freeze(false).
            bool frozen = false;
            try
            {
                ResourceAccountingTitles titles = new ResourceAccountingTitles();
                form.Freeze(true);
                frozen = true;

                Grid grid = form.Items.Item("rscAcct").Specific as Grid;

                // Only the exact value "Y" hides acctCode and keeps acctCode2; any other value
                // hides acctCode2.
                if (QueryManager.ExecuteSimpleQuery<string>(String.Empty, "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture))
                {
                    grid.Columns.Item("acctCode").Visible = false;
                }
                else
                {
                    grid.Columns.Item("acctCode2").Visible = false;
                }
                

                // A new document is created only so its Accounts type can be inspected; the row
                // count comes from property names, not stored data.
                PropertyInfo[] accountsProps = ((UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOResourcesAccounting) as IResourcesAccounting)
                    .Accounts).GetType().GetProperties();
                int numberOfAccounts = GetAccountsCount(accountsProps);

                DataTable grdDataTable = grid.DataTable;
                // Adds all rows at once; with 3 accounts, rows 0, 1 and 2 get their titles in the
                // loop.
                grdDataTable.Rows.Add(numberOfAccounts);
                for (int i = 0; i < numberOfAccounts; i++)
                {
                    grdDataTable.SetValue("title", i, titles.GetTitle(i));
                }

                grid.CommonSetting.EnableArrowKey = true;
                form.Freeze(false);
                frozen = false;

                // After a 10 ms wait, the form is resized under a freeze and any error is ignored.
                // A height of 400 against an original 500 becomes 500, while 600 stays 600.
                var formatThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(width,height);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                });
                formatThread.Start();
            }
            finally
            {
                if (frozen)
                {
                    form.Freeze(false);
                }
                form.Visible = true;
            }      
          
        }

        // Counts the names starting with "U_" other than U_Title and U_LineNum, so U_Title,
        // U_LineNum, U_A, U_B and Name give 2.
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int accountsCounter = 0;
            foreach (PropertyInfo prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    accountsCounter++;
                }
            }

            return accountsCounter;
        }
    }
}
