using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.BatchTreacebility
{
    /// <summary>
    /// Binds a screen's batch traceability fields to their columns of a table's data source (the
    /// item details screen: @DORBEFEN_OIDT; the item groups screen: OITB). An item whose settings come from its item group
    /// (AddMode) shows them read-only; one with settings of its own (UpdateMode) can edit them.
    /// Fields the screen does not have are passed over.
    /// </summary>
    public static class BatchTreacebilityBindingHelper
    {
        public enum BindingType
        {
            AddMode,
            UpdateMode,
            // The item group screen's names: settings of its own (Create) can be edited, inherited ones (Update) are read-only.
            Create = UpdateMode,
            Update = AddMode,
            // Its item handler's names: a box ticked to inherit binds read-only (Bind), unticked the group's own (UnBind).
            Bind = AddMode,
            UnBind = UpdateMode,
            // The item details' item handler's names: a box ticked to inherit (MANAGED) binds read-only, unticked (PL_MANAGED) the item's own.
            MANAGED = AddMode,
            PL_MANAGED = UpdateMode,
            // The change log's history view's names: a box ticked to inherit binds the stored field read-only (UDF), unticked the item's own (Manual).
            UDF = AddMode,
            Manual = UpdateMode
        }

        // The general traceability fields: expiry and consume dates, their warnings, shelf time and inspection days.
        private static readonly Dictionary<string, string> General = new Dictionary<string, string>
        {
            { "ExpDateCbx", "U_Expiry" }, { "ConDateCbx", "U_Consume" }, { "wpexEdt", "U_ExpWarn" },
            { "wpcoEdt", "U_ConsWarn" }, { "ShelfEdt", "U_ShelfTime" }, { "InsEdt", "U_InspDays" }
        };

        // The batch queue: the item details screen's and the item groups screen's field.
        private static readonly Dictionary<string, string> BatchQueue = new Dictionary<string, string>
        {
            { "BatchQueueTbx", "U_BatchQueue" }, { "btchQu", "U_BatchQueue" }
        };

        // The default batch statuses of the client's receipt documents and of the add-on's, on both screens.
        private static readonly Dictionary<string, string> BatchStatus = new Dictionary<string, string>
        {
            { "SapDfBSTbx", "U_SapDfBS" }, { "PFDfBSTbx", "U_PFDfBS" }, { "GRBSCbx", "U_SapDfBS" }, { "PFBSCbx", "U_PFDfBS" }
        };

        // The batch creation by manufacturing order status fields.
        private static readonly Dictionary<string, string> BatchCreation = new Dictionary<string, string>
        {
            { "btchCrCbx", "U_BatchCreate" }, { "BCrtecom", "U_GenBatchPoint" }
        };

        // The templates the screen holds in user data sources start empty, until a binding shows the record's.
        public static void InitUDS(Form form)
        {
            foreach (UserDataSource source in form.DataSources.UserDataSources)
            {
                if (source.UID == "U_ExpTmpl" || source.UID == "U_SrlTmpl" || source.UID == "U_BtchTmpl")
                {
                    source.ValueEx = string.Empty;
                }
            }
        }

        // Inherited batch creation settings are shown read-only, settings of its own can be edited.
        public static void BindBatchCreationByMORStatus(bool inherited, string tableName, Form form)
        {
            BindItems(inherited ? BindingType.AddMode : BindingType.UpdateMode, tableName, form, BatchCreation);
        }

        public static void Bind(BindingType type, string tableName, Form form)
        {
            BindItems(type, tableName, form, General);
            ShowTemplate(type, tableName, form, "U_ExpTmpl");
        }

        public static void BindSerial(BindingType type, string tableName, Form form)
        {
            ShowTemplate(type, tableName, form, "U_SrlTmpl");
        }

        public static void BindBatch(BindingType type, string tableName, Form form)
        {
            ShowTemplate(type, tableName, form, "U_BtchTmpl");
        }

        public static void BindBatchQueue(BindingType type, string tableName, Form form)
        {
            BindItems(type, tableName, form, BatchQueue);
        }

        public static void BindBatchStatus(BindingType type, string tableName, Form form)
        {
            BindItems(type, tableName, form, BatchStatus);
        }

        private static void BindItems(BindingType type, string tableName, Form form, Dictionary<string, string> fields)
        {
            foreach (var field in fields)
            {
                Item item = Find(form, field.Key);
                if (item == null)
                {
                    continue;
                }
                dynamic control = item.Specific;
                control.DataBind.SetBound(true, tableName, field.Value);
                item.Enabled = type == BindingType.UpdateMode;
            }
        }

        // The template of each kind is held in the screen's user data source of the column's name.
        // A template of its own (UpdateMode) is the record's; an inherited one keeps what the screen holds.
        private static void ShowTemplate(BindingType type, string tableName, Form form, string field)
        {
            if (type != BindingType.UpdateMode)
            {
                return;
            }
            foreach (UserDataSource source in form.DataSources.UserDataSources)
            {
                if (source.UID == field)
                {
                    source.ValueEx = form.DataSources.DBDataSources.Item(tableName).GetValue(field, 0).Trim();
                }
            }
        }

        private static Item Find(Form form, string uid)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                if (form.Items.Item(i).UniqueID == uid)
                {
                    return form.Items.Item(i);
                }
            }
            return null;
        }
    }
}
