using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.ItemDetails
{
    /// <summary>
    /// The item details queries kept as named texts: GetResurce(name) gives the text of the member
    /// of that name (as the technology resources are read).
    /// </summary>
    public static partial class QueryResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(QueryResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// An item's revisions (item details lines @DORBEFEN_IDT1 of the item's @DORBEFEN_OIDT) for the
        /// data selector: code, description and status, the status words given as the parameters @ACT,
        /// @BPO, @ENG and @OBS, the item code as @ItemCode.
        /// </summary>
        private static readonly string GetItemRevisionsWithStatuses =
            "SELECT T0.\"U_Code\", T0.\"U_Description\", CASE T0.\"U_Status\" WHEN 'ACT' THEN @ACT WHEN 'BPO' THEN @BPO " +
            "WHEN 'ENG' THEN @ENG WHEN 'OBS' THEN @OBS END AS \"STATUS\" " +
            "FROM \"@DORBEFEN_IDT1\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T0.\"Code\" = T1.\"Code\" WHERE T1.\"U_ItemCode\" = @ItemCode";
    }
}

namespace CylaLia.ProcessForce.API.Resources.ItemDetails
{
    public static partial class QueryResourceManager
    {
        /// <summary>
        /// An item's revisions (item details lines @DORBEFEN_IDT1 of the item's @DORBEFEN_OIDT) for the
        /// data selector of the item ingredient data's revision list: code and description, the item
        /// code as the parameter @ItemCode.
        /// </summary>
        private static readonly string GetItemRevisions =
            "SELECT T0.\"U_Code\", T0.\"U_Description\" FROM \"@DORBEFEN_IDT1\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T0.\"Code\" = T1.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = @ItemCode";
    }
}
