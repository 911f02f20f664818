/*
 * Prepares the work-registration form when it loads. It freezes the form, opens the
 * manufacturing-order tab and adds user-defined fields based on an empty work-registration
 * document. A background thread then grows the form to at least its XML size. Any setup error is
 * shown on the status bar instead of being thrown, and the form is unfrozen in every case.
 */
using System;
using System.Threading;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrderRoutes;
using CylaLia.ProcessForce.UI.Tools;
using WorkRegistration = CylaLia.ProcessForce.API.Documents.WorkRegistration.WorkRegistration;
using IWorkRegistration = CylaLia.ProcessForce.API.Documents.WorkRegistration.IWorkRegistration;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DA;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.Tools;
using IManufacturingOrderRoute = CylaLia.ProcessForce.API.Documents.ManufacturingOrderRoutes.IManufacturingOrderRoute;
using CylaLia.Core.UI.Toolbars;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Menu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using SAPbouiCOM;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.UDF;
using CylaLia.Core.UI.UDF.Columns;
using CylaLia.Core.UI.Messages;
using CylaLia.Core.UI.Tools.SearchCfl;

namespace CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration
{
    [LoadForm("DORBEFEN_WorkReg", "UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", new string[] {"DORBEFEN_54"}, RequiredLicenceType.WorkRegistration)]
    internal partial class WorkRegistrationForm : AbstractFormInitializer
    {
        public WorkRegistrationForm(Application application) : base(application)
        {

        }

        // Static, so all instances share one row number; the static constructor starts it at -1.
        public static int MorRowNo
        {
            get { return morRowNo; }
            set { morRowNo = value; }
        }

        // Runs once, before the class is first used, so MorRowNo reads -1 until something assigns
        // it.
        static WorkRegistrationForm()
        {
            morRowNo = -1;
        }

        #region struct Controls

        internal class Controls
        {
            internal class ManufacturingOrders
            {
                internal class Columns
                {
                }
            }

            internal class Employees
            {
                internal class Columns
                {
                }
            }
        }

        #endregion

        #region struct DataSources

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        #endregion

        #region struct ChooseFromLists

        internal class ChooseFromLists
        {
        }

        #endregion

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing inside the try block means the finally block unfreezes the form even if
                // freezing is followed by a failure.
                form.Freeze(true);
                // The manufacturing-order tab is selected before the fields are set up, so the
                // form opens on that tab.
                SelectFolder(form, "wrgMOrTab");
                // The blank document only tells the UDF initializer which user fields the form
                // needs.
                IWorkRegistration workRegistration = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WORKREG) as IWorkRegistration;
                UDFInitializator.InitializeUserFields(workRegistration, ref form);

                // After a 10 ms delay, the form is raised to at least its XML height and width.
                // For example, 500x300 against an original of 700x400 becomes 700x400.
                Thread t = new Thread(delegate ()
                {
                    // Any exception on this thread is swallowed, because an unhandled one would
                    // terminate the process.
                    try
                    {

                        Thread.Sleep(10);
                        form.Freeze(true);
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                });

                // Start thread execution.
                t.Start();
            }
            catch (Exception ex)
            {
                // Reports the failure through a translated message key with the exception text;
                // nothing is rethrown, so the caller carries on as if loading succeeded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Always unfreezes the form, whether setup succeeded or failed.
                form.Freeze(false);
            }
        }

        // Uses "as Folder", so an item that is not a folder gives null and Select throws; in
        // InitializeForm that exception reaches the catch and is shown on the status bar.
        private void SelectFolder(SAPbouiCOM.Form form, string folderUid)
        {
            var item = form.Items.Item(folderUid);
            var folder = item.Specific as Folder;
            folder.Select();
        }
    }
}
