/*
 * Fills the resources-accounting form's grid and sizes the form. It hides one of two account-code
 * columns based on a single-value query, counts the account fields on a fresh document by
 * reflection, and adds one titled grid row per account. A background thread then enlarges the form
 * to at least its XML size. A local flag tracks whether the form is frozen, so the finally block
 * unfreezes it only when needed and always shows it.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting
{
    [LoadForm("UI/Forms/Custom/ResourcesAccounting/DORBEFEN_ResourcesAccountingForm.xml", new[] {"DORBEFEN_ORAC"})]
    class ResourcesAccountingForm : AbstractFormInitializer
    {
        public ResourcesAccountingForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Set to true right after freezing and back to false after unfreezing, so an exception
            // thrown in between is the only case that leaves the finally block to unfreeze.
            bool frozen = false;
            
            try
            {
                var titles = new ResourceAccountingTitles();
                form.Freeze(true);
                frozen = true;

                var grid = form.Items.Item("rscAcct").Specific as Grid;
                var sgmCfg = QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct");
                // A case-sensitive match on exactly "Y" hides acctCode. Any other value, including
                // an empty string, hides acctCode2, so one of the two columns stays visible.
                if (sgmCfg.Equals("Y", StringComparison.InvariantCulture))
                {
                    grid.Columns.Item("acctCode").Visible = false;
                }
                else
                {
                    grid.Columns.Item("acctCode2").Visible = false;
                }

                var newDocument = CreateUDODocumentSimple(ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                // Reflection on the runtime type of the new document's Accounts object gives the
                // property list that GetAccountsCount filters.
                System.Reflection.PropertyInfo[] props = (newDocument.Accounts).GetType().GetProperties();

                int accountsCount = GetAccountsCount(props);

                DataTable DT = grid.DataTable;
                // One call adds all the rows, so row index i lines up with the title for account i
                // in the loop below.
                DT.Rows.Add(accountsCount); 
                for (int i = 0; i < accountsCount; i++)
                {
                    DT.SetValue("title", i, titles.GetTitle(i));
                }

                grid.CommonSetting.EnableArrowKey = true;
                form.Freeze(false);
                frozen = false;

                // After a 10 ms pause the form is resized and errors are swallowed. For example,
                // height 300 with an original of 400 becomes 400, and width 510 with an original
                // of 500 becomes 530, since the floor is the original plus 30.
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth + 30 ? originalXmlWidth + 30 : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                }));
                thread.Start();
            }
            finally
            {
                // Visibility is restored here, and the form is unfrozen if an exception left it
                // frozen.
                if (frozen)
                {
                    form.Freeze(false);
                }
                form.Visible = true;
            }
        }

        // Counts properties whose names start with "U_", apart from U_Title and U_LineNum. For
        // U_Title, U_LineNum, U_A, U_B and Code the result is 2.
        private int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                    count++;
            }

            return count;
        }
    }
}
