/*
 * Maps a position from 0 to 26 to the translated title of a resource account. The map is built in
 * a field initializer, so each new instance makes 27 translation lookups up front. After that,
 * GetTitle only reads from the map and makes no further translation calls.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting
{
    using System.Collections.Generic;

    using CylaLia.Core.Translations;

    public class ResourceAccountingTitles
    {
        /// <summary>
        /// Positions 0 to 23 come in blocks of six per time kind: queue 0–5, setup 6–11, run 12–17
        /// and stock 18–23. Within each block the order is account, fixed overhead, variable
        /// overhead, variance, fixed overhead variance and variable overhead variance. Positions 24
        /// to 26 are the WIP, WIP offset and resource offset accounts. For example, position 14 is
        /// 12 + 2, the run time variable overhead account.
        /// </summary>
        private Dictionary<int, string> accountTitles = new Dictionary<int, string>
        {
            { 0, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeAccount") },
            { 1, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadAccount") },
            { 2, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadAccount") },
            { 3, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVarianceAccount") },
            { 4, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadVarianceAccount") },
            { 5, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadVarianceAccount") },
            { 6, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeAccount") },
            { 7, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadAccount") },
            { 8, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadAccount") },
            { 9, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVarianceAccount") },
            { 10, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadVarianceAccount") },
            { 11, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadVarianceAccount") },
            { 12, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeAccount") },
            { 13, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadAccount") },
            { 14, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadAccount") },
            { 15, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVarianceAccount") },
            { 16, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadVarianceAccount") },
            { 17, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadVarianceAccount") },
            { 18, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeAccount") },
            { 19, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadAccount") },
            { 20, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadAccount") },
            { 21, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVarianceAccount") },
            { 22, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadVarianceAccount") },
            { 23, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadVarianceAccount") },
            { 24, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_WIPAccountAccount") },
            { 25, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_WIPOffsetPLAccount") },
            { 26, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_ResourceOffsetPLAccount") },
        };

        /// <summary>
        /// Uses the dictionary indexer, so any position outside 0 to 26, including a negative one,
        /// throws KeyNotFoundException instead of returning null or an empty title.
        /// </summary>
        public string GetTitle(int position)
        {
            return this.accountTitles[position];
        }
    }
}
