/*
 * Sets up the supplier score card form when it opens. It selects the first tab when the XOR check
 * on the tab states passes, binds user-defined fields from a new score card document, and grows
 * the form back to at least its original XML size. The resize runs on a separate thread after a
 * short sleep and freezes the form while it changes size. The form is made visible whatever
 * happens during setup.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using System.Threading;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SupplierScoreCard
{
    [LoadForm(@"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml", new[]
    {
            "DORBEFEN_SSC", "3"
    }, RequiredLicenceType.SupplierScoreCard)]
    public class SupplierScoreCardForm : AbstractFormInitializer
    {
        public SupplierScoreCardForm(Application app) : base(app)
        {
        }

        // Static, so one value is shared by every instance of this form.
        public static bool IsFileDialogDisplayed { get; set; }

        private bool SelectDefaultFolder(Form form)
        {
            // Example: with no tab selected, false ^ false ^ false equals tab_3's false, so this
            // returns true and tab_0 is selected. With only tab_0 or only tab_3 selected, the two
            // sides differ and the current tab stays.
            bool folderVisible = (form.Items.Item("tab_0").Specific.Selected ^
                 form.Items.Item("tab_1").Specific.Selected ^
                 form.Items.Item("tab_2").Specific.Selected) ==
                 form.Items.Item("tab_3").Specific.Selected;

            return folderVisible;
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                if (SelectDefaultFolder(form))
                    form.Items.Item("tab_0").Specific.Select();

                UDFInitializator.InitializeUserFields(
                (IUDOBean)(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udo_SupplierScoreCard) as ISupplierScoreCard)
                , ref form);
                Thread form_resize = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension takes the larger of the current and original XML size, so
                        // the form is never left smaller than its design. Any exception here is
                        // swallowed, so none escapes the background thread.
                        int height = form.Height >= originalXmlHeight ? form.Height : originalXmlHeight;
                        int width = form.Width >= originalXmlWidth ? form.Width : originalXmlWidth;

                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                }));
                form_resize.Start();
            }
            finally
            {
                form.VisibleEx = true;
            }

        }

        public class UserDataSources
        {
        }

        public class CFL
        {
        }
        public class Controls
        {
            public class Summary
            {
                public class Columns
                {
                }
            }

            public class Details
            {
                public class Columns
                {
                }
            }

            public class Notes
            {
            }
            public class Attachments
            {
                public class Columns
                {
                }
            }
        }
    }
}
