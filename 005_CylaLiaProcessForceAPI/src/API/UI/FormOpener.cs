using System;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.UI
{
    /// <summary>
    /// Opens the add-on's master data screens (through their menu entries, as the user would) and
    /// shows a record on them.
    /// </summary>
    public static partial class FormOpener
    {
        /// <summary>Opens the screen of the menu entry, empty.</summary>
        public static Form OpenMasterDataForm(string menuUid)
        {
            ConnectionHolder.Application.ActivateMenuItem(menuUid);
            return ConnectionHolder.Application.Forms.ActiveForm;
        }

        /// <summary>Opens the screen of the menu entry and finds the record with the key (Code or DocEntry) given.</summary>
        public static Form OpenMasterDataForm(string menuUid, object key)
        {
            int open = ConnectionHolder.Application.Forms.Count;
            Form form = OpenMasterDataForm(menuUid);
            // A screen that did not open (its licence check refused it) adds no form: nothing is sought on the form active.
            return ConnectionHolder.Application.Forms.Count == open ? form : OpenMasterDataForm(form, key);
        }

        /// <summary>Finds the record with the key (Code or DocEntry) given on a screen already open.</summary>
        public static Form OpenMasterDataForm(Form form, object key)
        {
            string text = key == null ? string.Empty : Convert.ToString(key, CultureInfo.InvariantCulture).Trim();
            if (text.Length == 0)
            {
                return form;
            }
            DBDataSource main = form.DataSources.DBDataSources.Item(0);
            string keyField = HasField(main, "Code") ? "Code" : "DocEntry";
            form.Mode = BoFormMode.fm_FIND_MODE;
            main.SetValue(keyField, main.Offset, text);
            form.Items.Item("1").Click();
            return form;
        }

        // The flag the callers pass (false with an object type, true without) does not change how
        // the record is found; what it meant is not known from the callers.
        public static Form OpenMasterDataForm(string menuUid, object key, bool flag)
        {
            return OpenMasterDataForm(menuUid, key);
        }

        // A caller names the flag inNewObjectMode; the callers pass true and false, each with the key of
        // a record to show, so what it changes is not known from them: the record is found either way.
        public static Form OpenMasterDataForm(string menuUid, object key, ObjectTypes objectType, bool inNewObjectMode = false)
        {
            return OpenMasterDataForm(menuUid, key);
        }

        /// <summary>Opens the document screen of the menu entry and finds the document with the DocEntry given.</summary>
        public static Form OpenDocumentForm(string menuUid, object docEntry, ObjectTypes objectType)
        {
            return OpenMasterDataForm(menuUid, docEntry);
        }

        /// <summary>Opens the bill of materials of the item's revision (its default revision when none is given).</summary>
        public static Form OpenBillOfMaterials(string itemCode, string revision, bool flag = false)
        {
            return OpenMasterDataForm("DORBEFEN_2", Technology.GetBomCode(string.Empty, itemCode, revision));
        }

        /// <summary>Opens the technology screen of the bill of materials of the item's revision (its default revision when none is given).</summary>
        public static Form OpenBillOfMaterialsTechnology(string itemCode, string revision)
        {
            return OpenMasterDataForm("DORBEFEN_81", Technology.GetBomCode(string.Empty, itemCode, revision));
        }

        /// <summary>Opens the item details of the item.</summary>
        public static Form OpenItemDetails(string itemCode)
        {
            return OpenMasterDataForm("DORBEFEN_1", ItemDetails.GetItemDetailCode(string.Empty, itemCode));
        }

        private static bool HasField(DBDataSource source, string name)
        {
            for (int i = 0; i < source.Fields.Count; i++)
            {
                if (string.Equals(source.Fields.Item(i).Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

// The product's own form opener (the class above), written from its callers in this repo.
namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>
        /// Set by whoever opens a client report through its selection criteria screen to get the
        /// report alone: the selection screen's load handler hides that screen and clears the flag.
        /// </summary>
        public static bool HideSelection { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Finds the record with the key given on a screen already open (the object type does not change how).</summary>
        public static Form OpenMasterDataForm(Form form, object key, ObjectTypes objectType)
        {
            return OpenMasterDataForm(form, key);
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's item master data on the item given.</summary>
        public static Form OpanItemMasterData(string itemCode)
        {
            return ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, string.Empty, itemCode);
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>
        /// Reloads from the database every open form of the type given that shows the record whose
        /// key column (of the form's data source tableName) holds keyValue, through the object's UDO,
        /// so that a change saved elsewhere shows there.
        /// </summary>
        public static void FindFormAndRefresh(string formType, string tableName, string keyColumn, string keyValue, ObjectTypes objectType)
        {
            foreach (Form form in ConnectionHolder.Application.Forms)
            {
                if (form.TypeEx != formType)
                    continue;
                DBDataSource source = form.DataSources.DBDataSources.Item(tableName);
                if (source.Size == 0 || source.GetValue(keyColumn, 0).Trim() != keyValue.Trim())
                    continue;
                IUDOBean document = UdoFactoryClass.CreateDocument(string.Empty, objectType);
                if (document.GetByKey(keyValue.Trim()) != 0)
                    continue;
                ((UIUDOBean)document).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's employee master data of the employee given.</summary>
        public static Form OpenEmployeeMasterData(int empId)
        {
            return ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee, string.Empty, empId.ToString());
        }
    }
}

// Written from its caller (the business partner screen's context menu): the supplier score card
// screen opened on the partner's card.
namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the supplier score card screen (menu DORBEFEN_SSC) on the card of the partner.</summary>
        public static Form OpenSupplierScoreCardReturnForm(string bpCode)
        {
            var rs = new CTRecordset();
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OSSC\" WHERE \"U_BpCode\" = @p0", bpCode);
            return OpenMasterDataForm("DORBEFEN_SSC", rs.RecordCount > 0 ? rs.Fields.Item("Code").Value : null);
        }
    }
}

// The product's own form opener (the class above), written from its callers in this repo.
namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the screen of the menu entry, empty (as OpenMasterDataForm(menuUid)).</summary>
        public static Form OpenFormByMenuUID(string menuUid)
        {
            return OpenMasterDataForm(menuUid);
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Finds the document with the DocEntry given on its screen already open (the order screen showing it again).</summary>
        public static Form OpenDocumentForm(Form form, object docEntry, ObjectTypes objectType)
        {
            return OpenMasterDataForm(form, docEntry);
        }
    }

    // The screens the manufacturing order screen opens by their ids (ObjectId): a form type where it compares or numbers
    // by it, a menu entry where it opens the screen.
    public static class ManufacturingOrderTypes
    {
        /// <summary>The order's form type and object code.</summary>
        public const string ObjectId = "DORBEFEN_ManufacOrd";
    }

    public static class RevisionTypes
    {
        /// <summary>The item details screen, where an item's revisions are kept (its link opens the item's details, as the order's other handler piece does).</summary>
        public const string ObjectId = "DORBEFEN_1";
    }

    public static class TechnologyTypes
    {
        /// <summary>The bill of materials screen (the order's BOM link; its other handler piece opens the bill too).</summary>
        public const string ObjectId = "DORBEFEN_2";
    }

    public static class YieldFormulaTypes
    {
        /// <summary>The actual yield formula screen.</summary>
        public const string ObjectId = "DORBEFEN_ACTYFrm";
    }

    public static class ManufacturingOrderRelationsType
    {
        /// <summary>The manufacturing order relations screen (its menu entry).</summary>
        public const string ObjectId = "DORBEFEN_OMAR";
    }

    public static class ResourcesKeys
    {
        /// <summary>The key under which a screen keeps the object it was opened for (the yield formula screen reads "UDO").</summary>
        public const string UDO = "UDO";
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        // The client's bin location object (OBIN), as the add-on's bin lists name it (ObjectType 10000206);
        // OpenBinMasterData is below.
        private const BoFormObjectEnum BinLocationObject = (BoFormObjectEnum)10000206;

        /// <summary>
        /// Opens what the client shows of a bin's content for an item and a pick order: the bin's master
        /// data (its AbsEntry given), as no file names a screen or menu of the client's bin content list
        /// that takes a bin, an item and a document.
        /// </summary>
        public static Form OpenBinLocContentList(object bin, string itemCode, string documentNumber)
        {
            return ConnectionHolder.Application.OpenForm(BinLocationObject, string.Empty, Convert.ToString(bin));
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's bin location master data (object 10000206) on the bin with the code given.</summary>
        public static Form OpenBinMasterData(string binCode)
        {
            int? absEntry = QueryManager.ExecuteSimpleQuery<int?>(string.Empty, "OBIN", "AbsEntry", "BinCode", binCode);
            return ConnectionHolder.Application.OpenForm(BinLocationObject, string.Empty, absEntry?.ToString() ?? string.Empty);
        }
    }
}

namespace CylaLia.ProcessForce.API.UI
{
    // Written from its caller, the additional batch details screen's right click (AdditionalBatchDetailsContextMenueEventHandler),
    // whose "btrep" entry opens the client's batch number transactions report on the batch. The add-on reaches that
    // report through its selection screen (form type 46, hidden by the add-on's handler of it when HideSelection is set),
    // but the client's menu entry of that screen and the UIDs of its item and batch fields are in no file of the
    // repository: the call refuses with that reason.
    public static partial class FormOpener
    {
        public static void OpenBatchNumberTransactionReport(string itemCode, string distNumber)
        {
            throw new System.NotSupportedException("The menu entry and the fields of the client's batch number transactions report are in no file of the repository.");
        }
    }
}

// The product's own form opener (the class above), written from its callers in this repo.
// The app engine's plugin screens (e.g. the MRP relation map "DORBEFEN_PPF_MAP") are web pages of
// the app engine server whose address the general settings hold (@DORBEFEN_CONFIG, U_AEAddress);
// the callers pass the page's id and its query values.
namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        public static void OpenAppEnginePluginForm(string pluginId, Dictionary<string, string> query)
        {
            string address = (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AEAddress", "Code", "1") ?? string.Empty).Trim();
            if (address.Length == 0)
            {
                ConnectionHolder.Application.StatusBar.SetText("The app engine server address is not set in the general settings.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            string url = address.TrimEnd('/') + "/" + Uri.EscapeDataString(pluginId);
            if (query != null && query.Count > 0)
            {
                url += "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            System.Diagnostics.Process.Start(url);
        }
    }
}
