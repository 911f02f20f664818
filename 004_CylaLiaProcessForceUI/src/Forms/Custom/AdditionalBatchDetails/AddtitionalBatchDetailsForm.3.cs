/*
 * Prepares the additional batch details screen after its XML layout loads. Nested classes hold the
 * string UIDs of its controls, grids, buttons and choose-from-list sources, so event code can
 * refer to them by name. InitializeForm points the form at the header matrix and sets a user data
 * source. It then adds user-defined fields read from a new additional batch details document,
 * shows status combo boxes by description, and passes the loaded layout to the form resizer. Last,
 * a background thread enlarges the form to at least originalXmlHeight by originalXmlWidth. Two
 * static fields, a string-keyed dictionary of QcData and a file-dialog flag, are shared by every
 * instance of the form.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Resizing;
using System.Threading;
using CylaLia.Core.Attributes;
using CylaLia.Core.Messaging;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using FormTools = CylaLia.ProcessForce.Tools.FormTools;
using QcData = CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails
{
    /// <summary>
    /// Loads the form layout from the XML file and registers it under form type "DORBEFEN_85"; the
    /// form is only offered when a ProcessForceTeam licence is present.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", new[] {"DORBEFEN_85"}, RequiredLicenceType.ProcessForceTeam)]
    public class AddtitionalBatchDetailsForm : AbstractFormInitializer
    {
        // Each nested class sets its UIDs once in a static constructor, so the values are fixed
        // for the life of the process; the instance constructors are empty and only the static
        // properties are read.
        public class Controls
        {
            internal class Header
            {
                static Header()
                {
                    // These strings must match the item UIDs in the loaded XML layout, because
                    // items are found by UID at run time. Uid is the one InitializeForm assigns to
                    // form.Settings.MatrixUID.
                    Uid = "idtPrpMtx";
                    PlannedQuantityUid = "PlndQuantE";
                    ExpectedQuantityUid = "ExpdQuntE";
                    BaseDocumentUid = "BaseDocE";
                    BaseDocumentEntryUid = "BaseDocEE";
                    RemarkUid = "RematE";
                    BatchNumberUid = "U_x_BatchN";
                    OrderUid = "U_x_Order";
                    ItemCodeUid = "U_x_ItmCode";
                    ItemNameUid = "U_x_ItmName";
                    PlannedQuantityControlUid = "U_x_PlndQuan";
                    ExpectedQuantityControlUid = "U_x_ExpdQuan";
                    BaseDocumentControlUid = "U_x_BaseDoc";
                    BaseDocumentEntryControlUid = "U_x_BaseDocE";
                    RemarkControlUid = "U_x_Remark";
                    LocationCodeControlUid = "LocCodeE";
                    LocationNameControlUid = "LocNameE";
                }

                public static string Uid { get; }
                public static string PlannedQuantityUid { get; }
                public static string ExpectedQuantityUid { get; }
                public static string BaseDocumentUid { get; }
                public static string BaseDocumentEntryUid { get; }
                public static string RemarkUid { get; }
                public static string BatchNumberUid { get; }
                public static string OrderUid { get; }
                public static string ItemCodeUid { get; }
                public static string ItemNameUid { get; }
                public static string PlannedQuantityControlUid { get; }
                public static string ExpectedQuantityControlUid { get; }
                public static string BaseDocumentControlUid { get; }
                public static string BaseDocumentEntryControlUid { get; }
                public static string RemarkControlUid { get; }
                public static string LocationCodeControlUid { get; }
                public static string LocationNameControlUid { get; }

                public Header() { }
            }

            internal class DateDetails
            {
                static DateDetails()
                {
                    // Planned dates, production and record dates, expiry, and the start and end
                    // date/time pairs each have their own item UID.
                    PlannedStartDateUid = "StrtD";
                    DateOfProductionUid = "DOP";
                    DateOfRecordUid = "DOR";
                    ExpiryDateUid = "ExpD";
                    StartDateUid = "PStrtD";
                    StartTimeUid = "PStrtT";
                    EndDateUid = "PEndD";
                    EndTimeUid = "PEndT";
                    PlannedEndDateUid = "EndD";
                }

                public static string PlannedStartDateUid { get; }
                public static string DateOfProductionUid { get; }
                public static string DateOfRecordUid { get; }
                public static string ExpiryDateUid { get; }
                public static string StartDateUid { get; }
                public static string StartTimeUid { get; }
                public static string EndDateUid { get; }
                public static string EndTimeUid { get; }
                public static string PlannedEndDateUid { get; }

                public DateDetails()
                {
                }
            }

            internal class Properties
            {
                static Properties()
                {
                    // Each tab area has a grid UID plus add and delete button UIDs; its Columns
                    // class has no members.
                    Prp1GridUid = "lnPrp";
                    AddPropertyButtonUid = "AddLnPrp";
                    DeletePropertyButtonUid = "RemLnPrp";
                }

                public static string Prp1GridUid { get; }
                public static string AddPropertyButtonUid { get; }
                public static string DeletePropertyButtonUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public Properties()
                {
                }
            }

            internal class Attachments
            {
                static Attachments()
                {
                    AttachmentsGridUid = "lnAtc";
                    AddAttachmentButtonUid = "AddLnAtc";
                    DeleteAttachmentButtonUid = "RemLnAtc";
                }

                public static string AttachmentsGridUid { get; }
                public static string AddAttachmentButtonUid { get; }
                public static string DeleteAttachmentButtonUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public Attachments()
                {
                }
            }

            internal class QualityControl
            {
                static QualityControl()
                {
                    // QcStatusUid is also read by SetComboBoxes, which shows that combo box by
                    // description only. QcStatusLabelUid is a plain numeric UID, unlike the
                    // others.
                    QcCriteriaGridUid = "lnQC";
                    AddQcCriteriaButtonUid = "AddLnQC";
                    DeleteQcCriteriaButtonUid = "RemLnQC";
                    QcStatusUid = "QCSCbx";
                    QcApprovalDateUid = "QCADE";
                    QcApproverUid = "QCAE";
                    QcReferenceUid = "QCRE";
                    QcNotifyChangesButtonUid = "QCNCBtn";
                    QcStatusLabelUid = "73";
                }

                public static string QcCriteriaGridUid { get; }
                public static string AddQcCriteriaButtonUid { get; }
                public static string DeleteQcCriteriaButtonUid { get; }
                public static string QcStatusUid { get; }
                public static string QcApprovalDateUid { get; }
                public static string QcApproverUid { get; }
                public static string QcReferenceUid { get; }
                public static string QcNotifyChangesButtonUid { get; }
                public static string QcStatusLabelUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public QualityControl()
                {
                }
            }

            internal class Complaints
            {
                static Complaints()
                {
                    AddComplaintButtonUid = "AddLnCmp";
                    ComplaintsGridUid = "lnCmp";
                }

                public static string AddComplaintButtonUid { get; }
                public static string ComplaintsGridUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public Complaints()
                {
                }
            }

            internal class Returns
            {
                static Returns()
                {
                    // Returns and Complaints define only a grid and an add button, with no delete
                    // button UID.
                    AddReturnButtonUid = "AddLnRet";
                    ReturnsGridUid = "lnRet";
                }

                public static string AddReturnButtonUid { get; }
                public static string ReturnsGridUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public Returns()
                {
                }
            }

            internal class Inventory
            {
                static Inventory()
                {
                    InventoryGridUid = "lnIvnt";
                    AddInventryButtonUid = "AddLnIvnt";
                    // Besides the grid and add button, Inventory defines a button UID for
                    // generating an inventory posting.
                    GenerateInventoryPostingButtonUid = "GenIPostB";
                }

                public static string InventoryGridUid { get; }
                public static string AddInventryButtonUid { get; }
                public static string GenerateInventoryPostingButtonUid { get; }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                public Inventory()
                {
                }
            }

            public Controls()
            {
            }
        }

        // Has no members; the choose-from-list ids are kept under DataSources.UserDataSources.
        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class DataSources
        {
            public class DataTables
            {
                internal class Complaints
                {
                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }

                    public Complaints()
                    {
                    }
                }

                public DataTables()
                {
                }
            }

            public class UserDataSources
            {
                static UserDataSources()
                {
                    // These ids are set once in the static constructor and read through the static
                    // properties below.
                    AllItemsCfl = "cflItm";
                    AllResourcesCfl = "cflRsrc";
                    AllItemPropertyCfl = "cflItmProp";
                    QcCriteriaCfl = "cflQCCrt";
                    ServiceCallCfl = "cflSrvCll";
                    ReturnCfl = "cflReturn";
                }

                public static string AllItemsCfl { get; }
                public static string AllResourcesCfl { get; }
                public static string AllItemPropertyCfl { get; }
                public static string QcCriteriaCfl { get; }
                public static string ServiceCallCfl { get; }
                public static string ReturnCfl { get; }

                public UserDataSources()
                {
                }
            }

            public DataSources()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu() { }
        }

        public AddtitionalBatchDetailsForm(Application application) : base(application)
        {
        }

        // Runs in a fixed order. The matrix UID and "SelFldDs" are set first, then user-defined
        // fields are added, then combo boxes are configured. The registered ApplicationItemEvent's
        // formresizer records the loaded layout only after all of these, and the resize thread
        // starts last.
        public override void InitializeForm(Form form)
        {
            form.Settings.MatrixUID = Controls.Header.Uid;
            form.DataSources.UserDataSources.Item("SelFldDs").Value = "1";
            // The document is created only so UDFInitializator can read its user-defined fields
            // and add them to the form. The form is passed by ref, so that call may replace the
            // reference.
            IAdditionalBatchDetails adbd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_AdditionalBatchDetails);
            UDFInitializator.InitializeUserFields(adbd, ref form);
            SetComboBoxes(form);
            
            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            // After sleeping 10 ms, the thread freezes the form and resizes each dimension to the
            // larger of the current and original XML size. For example, a height of 500 against an
            // original 600 becomes 600, while 700 stays 700. The empty catch swallows any
            // exception, so a failed resize leaves the form as it was and reports nothing.
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);
                    // Unfreezing in finally means the form is not left frozen if Resize throws.
                    form.Freeze(true);
                    try
                    {
                        var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(w, h);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch
                {

                }
            });
            thread.Start();
        }

        // The first call targets three combo boxes directly on the form. The second targets the
        // "U_TestStatus" and "U_Status" columns inside item "morOrdrs". Both use
        // et_DescriptionOnly, so users see descriptions instead of stored values.
        void SetComboBoxes(Form form)
        {
            var statusComboBoxNames = new List<string> { "StsNumET", Controls.QualityControl.QcStatusUid, "QCACbx"};
            FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, statusComboBoxNames);

            var generalStatusComboBoxNames = new List<string> { "U_TestStatus", "U_Status" };
            FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, "morOrdrs", generalStatusComboBoxNames, true);
        }

        // Static, so one dictionary is shared by every open instance of this form. The static
        // constructor creates it empty.
        internal static Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData> QualityControlData;

        // Static flag shared by all instances; it starts false.
        internal static bool IsFileDialogDisplayed;

        // Runs once, before the class is first used, so both statics are set before any instance
        // reads them.
        static AddtitionalBatchDetailsForm()
        {
            QualityControlData = new Dictionary<string, QcData>();
            IsFileDialogDisplayed = false;
        }
    }
}
