/*
 * Prepares the additional batch details form each time it loads. It sets the form's settings
 * matrix, presets one user data source and adds user-defined fields taken from a new empty
 * document object. It then switches a set of combo boxes and matrix columns to show descriptions
 * only and refreshes the form resizer. Finally, a short-lived background thread grows the form to
 * at least its XML size. Two static members, a quality-control data dictionary and a file-dialog
 * flag, are shared by every instance of the form in the process.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using System.Collections.Generic;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails
{
    [Core.UI.Attributes.LoadForm(@"UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml", new string[] { "DORBEFEN_85" }, RequiredLicenceType.QualityControl | RequiredLicenceType.Traceability, RequiredLicenceType.Any)]
    internal class AddtitionalBatchDetailsForm : AbstractFormInitializer
    {
        // Shared by all instances because it is static, keyed by string and created empty by the
        // static constructor; anything in the assembly can read or change it.
        internal static Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData> QualityControlData;

        // Process-wide flag, also static, which starts false.
        internal static bool IsFileDialogDisplayed;

        // Runs once, before the first use of the type, so both statics are in a known state before
        // any form instance touches them.
        static AddtitionalBatchDetailsForm()
        {
            QualityControlData = new Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData>();
            IsFileDialogDisplayed = false;
        }

        // Only hands the application to the base initializer; all per-form work happens in
        // InitializeForm.
        public AddtitionalBatchDetailsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Names the matrix that the form's settings apply to.
            form.Settings.MatrixUID = "idtPrpMtx";

            form.DataSources.UserDataSources.Item("SelFldDs").Value = "1";

            // The document is created with an empty code only to supply the user-defined field
            // definitions. The form goes by ref, so the initializer may hand back a different
            // reference.
            UDFInitializator.InitializeUserFields((IAdditionalBatchDetails)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails), ref form);
            SetComboBoxes(form);

            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

            // The resize runs on its own thread after a 10 ms sleep, so InitializeForm returns
            // without waiting for it.
            Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    // The freeze stops redraws while resizing, and the finally always unfreezes,
                    // even if Resize throws.
                    form.Freeze(true);
                    try
                    {
                        // Each dimension is clamped to the XML size as a minimum. For example, a
                        // form 350 high with an XML height of 400 becomes 400, and one 500 high
                        // stays 500.
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch { }
            });
            thread.Start();
        }

        // Sets three top-level items to description-only display. It then sets four columns inside
        // the "morOrdrs" item to the same mode, using the overload that takes a trailing true.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            // The capacity of 1 is only an initial size; the list grows to hold all three entries.
            List<string> prefix = new List<string>(1);

            prefix.Add("StsNumET");
            prefix.Add("QCSCbx");
            prefix.Add("QCACbx");

            FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_DescriptionOnly, prefix);

            List<string> mix = new List<string>(1);
            mix.Add("QCTTestSt");
            mix.Add("QCTStatus");
            mix.Add("QCPTestSt");
            mix.Add("QCPStatus");
            FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_DescriptionOnly, "morOrdrs", mix, true);
        }

        public class Controls
        {
            public Controls()
            {
            }

            internal class Header
            {
                public Header() { }
            }

            internal class DateDetails
            {
                public DateDetails()
                {
                }
            }

            internal class Properties
            {
                public Properties()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class Attachments
            {
                public Attachments()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class QualityControl
            {
                public QualityControl()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class Complaints
            {
                public Complaints()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class Returns
            {
                public Returns()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class Inventory
            {
                public Inventory()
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

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }

                internal class Complaints
                {
                    public Complaints()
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

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu() { }
        }
    }
}
