/*
 * Sets up the additional batch details form once it has loaded. It disables one menu, ties the
 * form settings to the idtPrpMtx matrix, presets the SelFldDs user data source to "1", adds
 * user-defined fields taken from a new AdditionalBatchDetails document, and makes several combo
 * boxes show descriptions only. It then has the registered item event's form resizer update from
 * the load. Finally, a background thread enlarges the form so it is no smaller than its original
 * XML size. The static constructor sets up quality control data and a file-dialog flag that are
 * shared by every instance of the form.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.Core.Messaging;
using CylaLia.ProcessForce.API.Messaging.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Handlers.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Handlers.Documents;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Events.Real.MatrixEvents;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Integration.MRP;
using CylaLia.ProcessForce.API.Items;
using System.Threading;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Invokers.System;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Real;
using CylaLia.ProcessForce.API.Filters.Search;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using static CylaLia.ProcessForce.API.Invokers.BasePermissions.BasePermissionsInvoker;
using CylaLia.ProcessForce.Invokers.BasePermissions;
using CylaLia.ProcessForce.Core.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails
{
    [LoadForm("DORBEFEN_AdtBtch", "UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", new string[] { "DORBEFEN_85" }, RequiredLicenceType.BasicModule, RequiredLicenceType.BasicModule)]
    partial class AddtitionalBatchDetailsForm : AbstractFormInitializer
    {
        // Runs once before the type is first used, so QualityControlData starts empty and
        // IsFileDialogDisplayed starts false for all open forms together, not per form.
        static AddtitionalBatchDetailsForm()
        {
            QualityControlData = new Dictionary<string, QcData>();
            IsFileDialogDisplayed = false;
        }

        // Hands the SAP UI application to the base initializer; this class adds no instance state
        // of its own here.
        public AddtitionalBatchDetailsForm(Application application) : base(application)
        {
        }

        // Receives the loaded form. Every step runs before this method returns except the resize,
        // which is left to a separate thread.
        public override void InitializeForm(Form form)
        {
            form.EnableMenu("1283", false);
            form.Settings.MatrixUID = "idtPrpMtx";
            form.DataSources.UserDataSources.Item("SelFldDs").Value = "1";
            
            // The document is created with an empty key. InitializeUserFields reads its
            // user-defined fields and adds them to the form, which it takes by ref.
            IAdditionalBatchDetails addtitionalBatchDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
            UDFInitializator.InitializeUserFields(addtitionalBatchDetails, ref form);
            SetComboBoxes(form);
            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent)
                .formresizer.UpdateFromOnLoad(form);

            // The resize waits 10 ms on its own thread, so InitializeForm returns without blocking
            // on it.
            new Thread(() =>
            {
                // Any exception thrown while freezing or resizing is caught and ignored, and the
                // form keeps whatever size it had.
                try
                {
                    Thread.Sleep(10);
                    // Freezing stops the form from redrawing during Resize; it is unfrozen once
                    // the new size is applied.
                    form.Freeze(true);
                    // Each dimension is raised to the stored original value only if it is smaller.
                    // For example, a height of 300 against an original of 450 becomes 450, while a
                    // height of 500 stays 500.
                    int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(width, height);
                    form.Freeze(false);
                }
                catch { }
            }).Start();
        }

        // Applies description-only display in two groups: three header items on the form itself,
        // then four columns of the morOrdrs matrix, which are passed with a trailing true flag.
        private void SetComboBoxes(Form form)
        {
            List<string> fields = new List<string>(1);
            {
                fields.Add("StsNumET");
                fields.Add("QCSCbx");
                fields.Add("QCACbx");

            }
            FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, fields);
            List<string> qctFields = new List<string>(1);
            {
                qctFields.Add("QCTTestSt");
                qctFields.Add("QCTStatus");
                qctFields.Add("QCPTestSt");
                qctFields.Add("QCPStatus");
            }
            FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, "morOrdrs", qctFields, true);
        }

        // Each nested class here declares only a parameterless constructor and holds no members.
        public class Controls
        {
            public Controls() { }

            internal class Header
            {
                public Header() { }
            }

            internal class DateDetails
            {
                public DateDetails() { }
            }

            internal class Properties
            {
                public Properties() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class Attachments
            {
                public Attachments() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class QualityControl
            {
                public QualityControl() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class Complaints
            {
                public Complaints() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class Returns
            {
                public Returns() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class Inventory
            {
                public Inventory() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }
        }

        // Like Controls, these nested data source classes contain nothing but empty constructors.
        public class DataSources
        {
            public DataSources() { }

            public class DataTables
            {
                public DataTables() { }

                internal class Complaints
                {
                    public Complaints() { }

                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }

            public class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        // Empty apart from its constructor, like the ContextMenu class below.
        public class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        internal class ContextMenu
        {
            public ContextMenu() { }
        }
    }
}
