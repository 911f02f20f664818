/*
 * Initializes the work registration form: it freezes the form, selects the "wrgMOrTab" folder and
 * sets up user fields from a newly created work registration document. It then starts a separate
 * thread that enlarges the form to at least its XML size. Errors on the UI path are shown on the
 * status bar rather than rethrown, and the form is unfrozen on every path. MorRowNo is static, so
 * all instances share it, and it starts at -1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System.Linq;
using System.Threading;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration
{
    [LoadForm("UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", new[] { "DORBEFEN_54" }, RequiredLicenceType.WorkRegistration, RequiredLicenceType.StandardOrFull)]
    class WorkRegistrationForm : AbstractFormInitializer
    {
        // Static, so every form instance reads and writes the same value; it is set to -1 here and
        // again in the static constructor.
        private static int morRowNo = -1;
        public static int MorRowNo { get => morRowNo; set => morRowNo = value; }
        public WorkRegistrationForm(Application application) : base(application) { }

        
        public override void InitializeForm(Form form)
        {

            try
            {

                form.Freeze(true);
                // If the item is not a Folder, the `as` cast yields null and Select throws, which
                // the catch below reports on the status bar.
                SelectFolder(form, "wrgMOrTab");
                // The document is created with an empty string and ObjectTypes.WorkRegistration,
                // then cast with `as` to IWorkRegistration. The form is passed by ref.
                UDFInitializator.InitializeUserFields((CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as CylaLia.ProcessForce.API.Documents.WorkRegistration.IWorkRegistration), ref form);
                // Runs on a separate thread after a 10 ms pause, so it acts after this method has
                // returned. Any error there is reported on the status bar and the form unfrozen,
                // because nothing would catch it off the UI thread.
                void quickFix()
                {
                    // Set only after Freeze(true) succeeds, so the finally block unfreezes just a
                    // form this thread froze.
                    var frozen = false;
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        frozen = true;
                        // Same rule as the UI path: keep the larger of the current and XML
                        // dimensions, so a width of 500 with a stored 640 becomes 640.
                        var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(w, h);
                        form.Freeze(false);
                        frozen = false;
                    }
                    catch (System.Exception ex)
                    {
                        try
                        {
                            // A failure while showing the message is swallowed, because an
                            // unhandled exception on a non-UI thread ends the .NET process.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                        }
                        catch { }
                    }
                    finally
                    {
                        if (frozen)
                        {
                            try
                            {
                                form.Freeze(false);
                            }
                            catch { }
                        }
                    }
                }

                // The thread starts while the form is still frozen; the finally below unfreezes
                // the form, normally before the 10 ms pause ends.
                new Thread(quickFix).Start();
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the form is never left frozen by this
                // method.
                form.Freeze(false);
            }
        }

        // Selects the folder item with the given UID.
        void SelectFolder(Form form, string folderUid) => (form.Items.Item(folderUid).Specific as Folder).Select();

        // The nested classes declare nothing beyond parameterless constructors.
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

        // Sets MorRowNo to -1 once per application domain, the same value as the field
        // initializer.
        static WorkRegistrationForm()
        {
            morRowNo = -1;
        }
    }
}
