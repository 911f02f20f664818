/*
 * Builds and gates the right-click menu of the "DORBEFEN_MainItem" form. The constructor registers
 * static string entries with a ContextMenuManager, and each entry carries a predicate that decides
 * whether it is enabled for the current form and click. The right-click handlers pass the form to
 * that manager, add matrix entries when one of six matrix items was clicked, and always release
 * the form COM object. The meter predicates load the maintainable item from the form when no
 * document is passed in, check the clicked meter row or the assignment text boxes, and store a
 * MeterReadingData in the static MeterReadingsData dictionary under a key made from the form's
 * unique ID and the entry id.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.General;
using CylaLia.ProcessForce.API.Documents.General.Machines;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.Resources;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.Sales.Batch;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Holds the data prepared by the meter predicates, keyed "&lt;form UniqueID&gt;_&lt;entry
        /// id&gt;"; for example, form "F_12" and entry "CreateMeterReading" give
        /// "F_12_CreateMeterReading". The field is public and static, so all instances and all open
        /// forms share it. Each qualifying right-click overwrites that key's entry, and nothing in
        /// this class ever removes one. A predicate that returns false leaves any earlier entry for
        /// its key in place.
        /// </summary>
        public static Dictionary<string, MeterReadingData> MeterReadingsData = new Dictionary<string, MeterReadingData>();

        private readonly ContextMenuManager _contextMenuManager;

        /// <summary>
        /// Each entry's first argument is its id, and the meter predicates reuse that same id as
        /// the suffix of their MeterReadingsData key. The last argument is null for every entry.
        /// </summary>
        public MaintainableItemContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // The SAP-form graph entries (MI360, MIGraph) share IsMIsGraphEnabled, and the
            // web-browser variants share IsMIsGraphWebEnabled. This pairing lets the configured
            // AppEngine opening mode show either set or both.
            _contextMenuManager.Add(new ContextMenuItem("MaintainableItemAE_MI360", "DORBEFEN_MaintainableItem_MI360", ContextMenuType.String, ContextMenuItemType.Static, IsMIsGraphEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("MaintainableItemAE_MI360WebBrowser", "DORBEFEN_MaintainableItem_MI360WebBrowser", ContextMenuType.String, ContextMenuItemType.Static, IsMIsGraphWebEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("MaintainableItemAE_MIGraph", "DORBEFEN_MaintainableItem_MIGraph", ContextMenuType.String, ContextMenuItemType.Static, IsMIsGraphEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("MaintainableItemAE_MIGraphWebBrowser", "DORBEFEN_MaintainableItem_MIGraphWebBrowser", ContextMenuType.String, ContextMenuItemType.Static, IsMIsGraphWebEnabled, null));

            _contextMenuManager.Add(new ContextMenuItem("MaintainableItemsStructureReport", "DORBEFEN_MaintainableItem_MIsStructureReport", ContextMenuType.String, ContextMenuItemType.Static, IsMIsStructureReportEnabled, null));

            _contextMenuManager.Add(new ContextMenuItem("MaintenanceOrdersReport", "DORBEFEN_MaintainableItem_MaintenanceOrdersReport", ContextMenuType.String, ContextMenuItemType.Static, IsMaintenanceOrdersReportEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("PMSchedulesReport", "DORBEFEN_MaintainableItem_PMSchedulesReport", ContextMenuType.String, ContextMenuItemType.Static, IsPMSchedulesReportEnabled, null));

            _contextMenuManager.Add(new ContextMenuItem("EffectiveMeterReport", "DORBEFEN_MaintainableItem_EffectiveMeterReport", ContextMenuType.String, ContextMenuItemType.Static, IsEffectiveMeterReportEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("PhysicalMeterReport", "DORBEFEN_MaintainableItem_PhysicalMeterReport", ContextMenuType.String, ContextMenuItemType.Static, IsPhysicalMeterReportEnabled, null));

            // The MaintenanceRegistry entry is gated by IsInspectionResultsEnabled, which only
            // rejects view and find mode.
            _contextMenuManager.Add(new ContextMenuItem("MaintenanceRegistry", "DORBEFEN_MaintainableItem_ShowMaintenanceRegistry", ContextMenuType.String, ContextMenuItemType.Static, IsInspectionResultsEnabled, null));

            _contextMenuManager.Add(new ContextMenuItem("ReleaseMaintenanceOrders", "DORBEFEN_MaintainableItem_ReleaseMaintenanceOrders", ContextMenuType.String, ContextMenuItemType.Static, IsReleaseMaintenanceOrdersEnabled, null));

            // The creation and correction entries below are the ones whose predicates prepare
            // MeterReadingData. Their ids match the key suffixes those predicates write.
            _contextMenuManager.Add(new ContextMenuItem("CreateMeterReading", "DORBEFEN_MaintainableItem_CreateMeterReading", ContextMenuType.String, ContextMenuItemType.Static, IsMeterReadingEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("EffectiveMeterReadingCorrection", "DORBEFEN_MaintainableItem_EffectiveMeterReadingCorrection", ContextMenuType.String, ContextMenuItemType.Static, IsEffectiveMeterReadingCorrectionEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("PhysicalMeterEffectiveMeterReadingCorrection", "DORBEFEN_MaintainableItem_PhysicalMeterEffectiveMeterReadingCorrection", ContextMenuType.String, ContextMenuItemType.Static, IsPhysicalMeterEffectiveMeterReadingCorrectionEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("PhysicalMeterValueSettingCorrection", "DORBEFEN_MaintainableItem_PhysicalMeterValueSettingCorrection", ContextMenuType.String, ContextMenuItemType.Static, IsPhysicalMeterValueSettingCorrectionEnabled, null));

            _contextMenuManager.Add(new ContextMenuItem("PhysicalMeterConnection", "DORBEFEN_MaintainableItem_PhysicalMeterConnection", ContextMenuType.String, ContextMenuItemType.Static, IsPhysicalMeterConnectionEnabled, null));
            _contextMenuManager.Add(new ContextMenuItem("PhysicalMeterDisconnection", "DORBEFEN_MaintainableItem_PhysicalMeterDisconnection", ContextMenuType.String, ContextMenuItemType.Static, IsPhysicalMeterDisconnectionEnabled, null));
        }


        /// <summary>
        /// Calls the manager in a fixed order: BeforeRightClickEx first, then matrix entries only
        /// for the listed matrix items, and FinalInitializeMenu last. Other form types are ignored.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainItem")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                    // Matrix entries are added only for these six item UIDs. DORBEFEN_MIT2 is not
                    // among them, so a click there gets only the static entries.
                    if (eventInfo.ItemUID == "DORBEFEN_MIT1" ||
                                eventInfo.ItemUID == "DORBEFEN_MIT3" ||
                                eventInfo.ItemUID == "DORBEFEN_MIT4" ||
                                eventInfo.ItemUID == "DORBEFEN_MIT5" ||
                                eventInfo.ItemUID == "DORBEFEN_MIT6" ||
                                eventInfo.ItemUID == "DORBEFEN_MIT7"
                    )
                    {
                        // The matrix collection is static on MatrixContextMenuManager, so it is
                        // built once, on the first qualifying right-click, and reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        // Passes the manager's CreationManager so the matrix entries are created
                        // through the same manager as the static ones before FinalInitializeMenu
                        // runs.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // The form comes from eventInfo.CurrentForm as a COM object. It is released in
                    // finally so the reference is dropped even when a manager call throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Forwards the after-click event to the manager for the same form type only, with the same
        /// release-in-finally pattern as the before handler.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainItem")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Enables the effective meter report only outside view and find mode, and only for a click
        /// inside matrix DORBEFEN_MIT1 on a row whose meter type is set. On success it stores the
        /// item code and meter type under "&lt;UniqueID&gt;_EffectiveMeterReport".
        /// </summary>
        private bool IsEffectiveMeterReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;
            if (eventInfo.ItemUID != "DORBEFEN_MIT1")
                return false;

            IMaintainableItem MaintainableItem = null;

            // When udo is null, the document is created and loaded from the form, then assigned
            // back through the ref parameter so the caller receives it. A non-null udo is cast and
            // used as it is, without reloading.
            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            // eventInfo.Row is treated as 1-based. Row 1 maps to index 0, row 0 gives -1 and is
            // rejected, and a row past the last meter line is rejected too; with 3 meters, row 4
            // gives index 3, which is not below 3.
            int rowIndex = eventInfo.Row - 1;
            if (rowIndex < 0 || rowIndex >= MaintainableItem.EffectiveMeters.Count)
                return false;

            // Selects the line so that the following EffectiveMeters property reads return this
            // row's values.
            MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
            if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType))
            {
                MeterReadingData args = new MeterReadingData();
                args.MiCode = MaintainableItem.Code;
                args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;

                // The key mixes the form's UniqueID with the entry id, so two open forms do not
                // overwrite each other's data.
                var key = $"{form.UniqueID}_{"EffectiveMeterReport"}";
                // The ContainsKey branch makes this an insert-or-replace; Add alone would throw on
                // the second right-click of the same form.
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Has two ways to succeed. The first is a DORBEFEN_MIT1 row with both a meter type and a
        /// physical item code. The second is the fallback below, for an item that is itself a
        /// physical meter. Both store into "&lt;UniqueID&gt;_PhysicalMeterReport", and view or find
        /// mode rejects both up front.
        /// </summary>
        private bool IsPhysicalMeterReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {

            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;

            IMaintainableItem MaintainableItem = null;
            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            if (eventInfo.ItemUID == "DORBEFEN_MIT1")
            {
                int rowIndex = eventInfo.Row - 1;
                if (rowIndex >= 0 && rowIndex < MaintainableItem.EffectiveMeters.Count)
                {
                    MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
                    // Both values must be non-empty. A row with a meter type but no physical item
                    // code falls through to the fallback.
                    if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType) &&
                        !string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_PhysicalMICode))
                    {
                        MeterReadingData args = new MeterReadingData();
                        args.MiCode = MaintainableItem.Code;
                        args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                        args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                        args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;

                        var key = $"{form.UniqueID}_{"PhysicalMeterReport"}";
                        if (MeterReadingsData.ContainsKey(key))
                        {
                            MeterReadingsData[key] = args;
                        }
                        else
                        {
                            MeterReadingsData.Add(key, args);
                        }
                        return true;
                    }
                }
            }
            // Fallback for when the form itself shows a physical meter. The assignment comes from
            // the assignment text boxes instead of a meter row. This path is also reached when a
            // DORBEFEN_MIT1 row was clicked but did not qualify above.
            if (MaintainableItem.U_ItemType == CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.ItemType.PhysicalMeter &&
               !string.IsNullOrEmpty(MaintainableItem.Code))
            {
                string MICode = "";
                string EMType = "";
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                // Reads the user data source "Folder" and the two assignment text boxes through
                // separate COM objects so that each one can be released afterwards.
                SAPbouiCOM.UserDataSource folderDataSource = userDataSources.Item("Folder");
                SAPbouiCOM.Items formItems = form.Items;
                SAPbouiCOM.Item miItem = formItems.Item("AsgToMITbx");
                SAPbouiCOM.Item emItem = formItems.Item("AsgToEMTbx");

                EditText MI = miItem.Specific as EditText;
                EditText EM = emItem.Specific as EditText;
                try
                {
                    // A blank folder value or "1" passes. Any other value returns false, and the
                    // finally block still releases every COM object on that return.
                    string folder = folderDataSource.ValueEx;
                    if (!string.IsNullOrWhiteSpace(folder) && folder != "1")
                        return false;
                    MICode = MI.Value;
                    EMType = EM.Value;
                }
                finally
                {
                    // Releases each COM object obtained above in three calls: the text boxes and
                    // items first, then the data source pieces, then the DataSource object itself.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { EM, MI, emItem, miItem, formItems });
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { folderDataSource, userDataSources });
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { dataSource });
                }

                MeterReadingData args = new MeterReadingData();
                args.MiCode = MICode;
                // An empty or whitespace meter type is stored as "-1". The item's own code goes
                // into PhysicalMICode, and the maintainable item code comes from the assignment
                // text box.
                args.MeterType = string.IsNullOrWhiteSpace(EMType) ? "-1" : EMType;
                args.PhysicalMICode = MaintainableItem.Code;
                args.MeterUnit = MaintainableItem.U_MeterUnit;

                var key = $"{form.UniqueID}_{"PhysicalMeterReport"}";
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Enables creating a meter reading only in OK mode, for a click on a non-inherited
        /// DORBEFEN_MIT1 row with a meter type. The prepared data marks the reading as a normal
        /// entry with no correction and empty remarks.
        /// </summary>
        private bool IsMeterReadingEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            if (eventInfo.ItemUID != "DORBEFEN_MIT1")
                return false;

            IMaintainableItem MaintainableItem = null;

            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            int rowIndex = eventInfo.Row - 1;
            if (rowIndex < 0 || rowIndex >= MaintainableItem.EffectiveMeters.Count)
                return false;

            MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
            if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType))
            {
                // Inherited meter rows are excluded even when their meter type is set.
                if (MaintainableItem.EffectiveMeters.U_Inherited == YesNoType.Yes)
                    return false;

                MeterReadingData args = new MeterReadingData();
                args.MiCode = MaintainableItem.Code;
                args.EntryType = MaintainableItem.EffectiveMeters.U_EntryType;
                args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;
                args.CreatedFrom = CreatedFromType.MaintainableItem;
                args.IsCorrection = YesNoType.No;
                args.Remarks = "";

                // args is passed by ref, and its IsOk flag decides the result. When IsOk is false
                // the entry is disabled, and nothing is stored for this click.
                MeterReadingTools.GetLastReadingData("", ref args);
                if (!args.IsOk)
                    return false;

                var key = $"{form.UniqueID}_{"CreateMeterReading"}";
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The correction entry for a plain effective meter requires OK mode and a DORBEFEN_MIT1
        /// row that has a meter type, is not inherited and has no physical item code. Rows linked
        /// to a physical meter go to the physical-meter correction predicate instead.
        /// </summary>
        private bool IsEffectiveMeterReadingCorrectionEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            if (eventInfo.ItemUID != "DORBEFEN_MIT1")
                return false;

            IMaintainableItem MaintainableItem = null;

            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            int rowIndex = eventInfo.Row - 1;
            if (rowIndex < 0 || rowIndex >= MaintainableItem.EffectiveMeters.Count)
                return false;

            MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
            if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType))
            {
                if (MaintainableItem.EffectiveMeters.U_Inherited == YesNoType.Yes ||
                    !string.IsNullOrWhiteSpace(MaintainableItem.EffectiveMeters.U_PhysicalMICode))
                    return false;

                MeterReadingData args = new MeterReadingData();
                args.MiCode = MaintainableItem.Code;
                args.EntryType = MaintainableItem.EffectiveMeters.U_EntryType;
                args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;
                args.CreatedFrom = CreatedFromType.MaintainableItem;
                args.IsCorrection = YesNoType.Yes;
                // The remark is a translated message filled with the item code and meter type.
                // IsCorrection is set to Yes, which is how this data differs from the plain
                // reading data.
                args.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_EffectiveMeterReadingCorrectionRemarks", args.MiCode, args.MeterType);

                MeterReadingTools.GetLastReadingData("", ref args);
                if (!args.IsOk)
                    return false;

                var key = $"{form.UniqueID}_{"EffectiveMeterReadingCorrection"}";
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Mirrors the effective meter correction but requires a physical item code on the row. It
        /// fixes EntryType to Diff instead of copying the row's entry type and uses
        /// CreatedFromType.MaintainableItem2.
        /// </summary>
        private bool IsPhysicalMeterEffectiveMeterReadingCorrectionEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            if (eventInfo.ItemUID != "DORBEFEN_MIT1")
                return false;

            IMaintainableItem MaintainableItem = null;

            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            int rowIndex = eventInfo.Row - 1;
            if (rowIndex < 0 || rowIndex >= MaintainableItem.EffectiveMeters.Count)
                return false;

            MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
            if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType))
            {
                if (MaintainableItem.EffectiveMeters.U_Inherited == YesNoType.Yes ||
                    string.IsNullOrWhiteSpace(MaintainableItem.EffectiveMeters.U_PhysicalMICode))
                    return false;

                MeterReadingData args = new MeterReadingData();
                args.MiCode = MaintainableItem.Code;
                args.EntryType = EntryType.Diff;
                args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;
                args.CreatedFrom = CreatedFromType.MaintainableItem2;
                args.IsCorrection = YesNoType.Yes;
                // The remark takes three arguments: the item code, the meter type and the physical
                // item code.
                args.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_PhysicalMeterEffectiveMeterReadingCorrectionRemarks", args.MiCode, args.MeterType, args.PhysicalMICode);

                MeterReadingTools.GetLastReadingData("", ref args);
                if (!args.IsOk)
                    return false;

                var key = $"{form.UniqueID}_{"PhysicalMeterEffectiveMeterReadingCorrection"}";
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Enables setting a physical meter's value in OK mode. It reads the folder and text boxes
        /// before loading the document. Unlike the row-based predicates, it does not check
        /// eventInfo.ItemUID, so the click position does not matter.
        /// </summary>
        private bool IsPhysicalMeterValueSettingCorrectionEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            string MICode = "";
            string EMType = "";
            string DocumentNr = "";
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource folderItem = userDataSources.Item("Folder");
            SAPbouiCOM.Items formItems = form.Items;
            SAPbouiCOM.Item miItem = formItems.Item("AsgToMITbx");
            SAPbouiCOM.Item emItem = formItems.Item("AsgToEMTbx");
            SAPbouiCOM.Item rdItem = formItems.Item("ReadDocTbx");

            EditText MI = miItem.Specific as EditText;
            EditText EM = emItem.Specific as EditText;
            EditText RD = rdItem.Specific as EditText;
            try
            {
                string folder = folderItem.ValueEx;
                // A folder value other than blank or "1" returns false here, and the finally block
                // still releases all the COM objects, including the extra reading-document box.
                if (!string.IsNullOrWhiteSpace(folder) && folder != "1")
                    return false;
                MICode = MI.Value;
                EMType = EM.Value;
                DocumentNr = RD.Value;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { RD, EM, MI, rdItem, emItem, miItem, formItems });
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { folderItem, userDataSources });
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { dataSource });
            }

            IMaintainableItem MaintainableItem = null;

            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;

            // Qualifies only when both assignment boxes are empty, the item has a meter unit and
            // U_MaxValue is non-zero. An item with an assignment, or with a maximum of 0, gets no
            // entry.
            if (string.IsNullOrEmpty(MICode) && string.IsNullOrEmpty(EMType) &&
               !string.IsNullOrEmpty(MaintainableItem.U_MeterUnit) && MaintainableItem.U_MaxValue != 0)
            {
                MeterReadingData args = new MeterReadingData();
                // MiCode and MeterType stay empty, and the item's own code is the physical meter.
                // The remark key receives only that physical code.
                args.MiCode = "";
                args.EntryType = EntryType.Diff;
                args.MeterType = "";
                args.PhysicalMICode = MaintainableItem.Code;
                args.MeterUnit = MaintainableItem.U_MeterUnit;
                args.CreatedFrom = CreatedFromType.MaintainableItem2;
                args.IsCorrection = YesNoType.Yes;
                args.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_PhysicalMeterSetupRemarks", args.PhysicalMICode);

                MeterReadingTools.GetLastReadingData("", ref args);
                if (!args.IsOk)
                    return false;

                var key = $"{form.UniqueID}_{"PhysicalMeterValueSettingCorrection"}";
                if (MeterReadingsData.ContainsKey(key))
                {
                    MeterReadingsData[key] = args;
                }
                else
                {
                    MeterReadingsData.Add(key, args);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Enables connecting a physical meter to a DORBEFEN_MIT1 row that has a meter type but no
        /// physical item code yet. It rejects only view and find mode, whereas the disconnection
        /// predicate requires OK mode.
        /// </summary>
        private bool IsPhysicalMeterConnectionEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;

            IMaintainableItem MaintainableItem = null;
            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            if (eventInfo.ItemUID == "DORBEFEN_MIT1")
            {
                int rowIndex = eventInfo.Row - 1;
                if (rowIndex >= 0 && rowIndex < MaintainableItem.EffectiveMeters.Count)
                {
                    MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
                    if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType) &&
                        string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_PhysicalMICode))
                    {
                        MeterReadingData args = new MeterReadingData();
                        // Unlike the report and correction data, this stores the zero-based row
                        // index and flags IsConnectionDisconnection. Connection and disconnection
                        // share CreatedFromType.MaintainableItemEffMeterConnection.
                        args.RowNumber = rowIndex;
                        args.MiCode = MaintainableItem.Code;
                        args.EntryType = MaintainableItem.EffectiveMeters.U_EntryType;
                        args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                        args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                        args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;
                        args.CreatedFrom = CreatedFromType.MaintainableItemEffMeterConnection;
                        args.IsCorrection = YesNoType.Yes;
                        args.IsConnectionDisconnection = true;
                        // PhysicalMICode is empty for a row that qualifies here, because the
                        // condition above requires it, so the first remark argument is empty as
                        // well.
                        args.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_PhysicalMeterConnectionRemarks", args.PhysicalMICode, args.MiCode, args.MeterType);

                        MeterReadingTools.GetLastReadingData("", ref args);
                        if (!args.IsOk)
                            return false;

                        var key = $"{form.UniqueID}_{"PhysicalMeterConnection"}";
                        if (MeterReadingsData.ContainsKey(key))
                        {
                            MeterReadingsData[key] = args;
                        }
                        else
                        {
                            MeterReadingsData.Add(key, args);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The counterpart of connection: OK mode only, and the DORBEFEN_MIT1 row must already
        /// carry both a meter type and a physical item code. It uses the same data shape, with its
        /// own remark key and its own MeterReadingsData suffix.
        /// </summary>
        private bool IsPhysicalMeterDisconnectionEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            IMaintainableItem MaintainableItem = null;
            if (udo == null)
            {
                MaintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                MaintainableItem.LoadFromForm(form);
                udo = MaintainableItem;
            }
            else
                MaintainableItem = (IMaintainableItem)udo;
            if (eventInfo.ItemUID == "DORBEFEN_MIT1")
            {
                int rowIndex = eventInfo.Row - 1;
                if (rowIndex >= 0 && rowIndex < MaintainableItem.EffectiveMeters.Count)
                {
                    MaintainableItem.EffectiveMeters.SetCurrentLine(rowIndex);
                    if (!string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_EMType) &&
                        !string.IsNullOrEmpty(MaintainableItem.EffectiveMeters.U_PhysicalMICode))
                    {
                        MeterReadingData args = new MeterReadingData();
                        args.RowNumber = rowIndex;
                        args.MiCode = MaintainableItem.Code;
                        args.EntryType = MaintainableItem.EffectiveMeters.U_EntryType;
                        args.MeterType = MaintainableItem.EffectiveMeters.U_EMType;
                        args.PhysicalMICode = MaintainableItem.EffectiveMeters.U_PhysicalMICode;
                        args.MeterUnit = MaintainableItem.EffectiveMeters.U_MeterUnit;
                        args.CreatedFrom = CreatedFromType.MaintainableItemEffMeterConnection;
                        args.IsCorrection = YesNoType.Yes;
                        args.IsConnectionDisconnection = true;
                        args.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_PhysicalMeterDisconnectionRemarks", args.PhysicalMICode, args.MiCode, args.MeterType);

                        MeterReadingTools.GetLastReadingData("", ref args);
                        if (!args.IsOk)
                            return false;

                        var key = $"{form.UniqueID}_{"PhysicalMeterDisconnection"}";
                        if (MeterReadingsData.ContainsKey(key))
                        {
                            MeterReadingsData[key] = args;
                        }
                        else
                        {
                            MeterReadingsData.Add(key, args);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Requires AppEngine to be enabled and the form to be in neither view nor find mode. The
        /// SAP-form entries show for the SAPForm and SAPAndWebForm opening modes.
        /// </summary>
        private bool IsMIsGraphEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (!AppEngineManagerUI.IsAEEnabled())
                return false;
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;

            var AEFormOpeningMode = AppEngineManagerUI.GetAEFormOpeningMode();

            return (AEFormOpeningMode == CylaLia.ProcessForce.API.Enumerators.AEFormOpeningMode.SAPForm || AEFormOpeningMode == CylaLia.ProcessForce.API.Enumerators.AEFormOpeningMode.SAPAndWebForm);
        }

        /// <summary>
        /// Same checks as the SAP-form variant, but for the WebForm and SAPAndWebForm modes.
        /// SAPAndWebForm therefore enables both graph variants at once.
        /// </summary>
        private bool IsMIsGraphWebEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (!AppEngineManagerUI.IsAEEnabled())
                return false;
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;

            var AEFormOpeningMode = AppEngineManagerUI.GetAEFormOpeningMode();

            return (AEFormOpeningMode == CylaLia.ProcessForce.API.Enumerators.AEFormOpeningMode.WebForm || AEFormOpeningMode == CylaLia.ProcessForce.API.Enumerators.AEFormOpeningMode.SAPAndWebForm);
        }

        /// <summary>
        /// The entries from here on depend only on the form mode: view and find mode disable them,
        /// and any other mode enables them. They neither load the document nor store reading data.
        /// </summary>
        private bool IsMIsStructureReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;
            return true;
        }
        private bool IsInspectionResultsEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;

            return true;
        }

        private bool IsReleaseMaintenanceOrdersEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;
            return true;
        }
        private bool IsMaintenanceOrdersReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;
            return true;
        }
        private bool IsPMSchedulesReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                return false;
            return true;
        }
    }
}
