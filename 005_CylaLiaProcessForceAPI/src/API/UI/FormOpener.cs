using System;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;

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
            string caller = ConnectionHolder.Application.Forms.ActiveForm.UniqueID;
            Form form = OpenMasterDataForm(menuUid);
            // A screen that did not open (its licence check refused it) leaves the caller's form active: nothing is sought on it.
            return form.UniqueID == caller ? form : OpenMasterDataForm(form, key);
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
