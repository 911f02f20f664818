/*
 * Sets up the work registration form on load. It opens the manufacturing order tab and shapes the
 * user fields from an empty work registration document. Then it starts a background thread that
 * grows the form back to its XML size. Errors from these steps are shown in the status bar with
 * the exception message rather than thrown, and the outer finally unfreezes the form. MorRowNo is
 * a static value shared by all instances, starting at -1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration
{
    [LoadForm(@"UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", new string[] { "DORBEFEN_54" }, RequiredLicenceType.ProcessForce)]
    internal class WorkRegistrationForm : AbstractFormInitializer
    {
        // Starts at -1, which is not a valid row number, until something assigns a row.
        public static int MorRowNo { get; set; } = -1;

        public WorkRegistrationForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                SelectFolder(form, "wrgMOrTab");
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration, ref form);

                // After a 10 ms wait the thread raises each side to its XML value when smaller;
                // exceptions here are swallowed and never reach the status bar handler below.
                Thread signalWorkerThread = new Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                });
                signalWorkerThread.Start();
            }
            catch (Exception ex)
            {
                // The message key gets the exception text as its only format argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }


        // A UID that is missing or not a folder throws here, and InitializeForm's catch reports it
        // in the status bar.
        private void SelectFolder(Form form, string folderUid)
        {
            ((Folder)form.Items.Item(folderUid).Specific).Select();
        }

        internal class Controls
        {
            public Controls() { }

            internal class ManufacturingOrders
            {
                public ManufacturingOrders() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class Employees
            {
                public Employees() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
