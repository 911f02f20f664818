/*
 * Serializable record for one manufacturing order in the order relations map. It holds header
 * fields, predecessor links with quantities, and successor keys. It also has read-only properties
 * that look up translated captions. PertDataConverter draws an edge when a Predacessor's DocEntry
 * equals the string form of another record's MorDocEntry.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    using CylaLia.ProcessForce.API.Enumerators;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class MORRelationData
    {
        public int MorDocEntry { get; set; }
        public int MorDocNum { get; set; }
        public string MorHeaderItemCode { get; set; }
        public string MorHeaderRevision { get; set; }
        public double MorHeaderQuantity { get; set; }
        public ManufacturingOrderStatus MorHeaderStatus { get; set; }
        public DateTime MorHeaderReqDate { get; set; }
        public List<Predacessor> Predacessords { get; set; }
        public List<String> Successors { get; set; }

        /// <summary>
        /// Each Transl property calls the translation lookup on every read, and nothing is cached.
        /// </summary>
        public string TranslDocNum { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslDocNum"); }
        public string TranslItemCode { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslItemCode"); }
        public string TranslRevision { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslRevision"); }
        public string TranslQuantity { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslQuantity"); }
        public string TranslStatus { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslStatus"); }
        public string TranslReqDate { get => CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TranslReqDate"); }

        /// <summary>
        /// Both lists start empty, so the converter can enumerate Predacessords without a null
        /// check.
        /// </summary>
        public MORRelationData()
        {
            this.Predacessords = new List<Predacessor>();
            this.Successors = new List<string>();
        }
    }

    [Serializable]
    public class Predacessor
    {
        public string DocEntry { get; set; }
        public string Quantity { get; set; }

        public Predacessor(string docEntry, string quantity)
        {
            this.DocEntry = docEntry;
            this.Quantity = quantity;
        }

        /// <summary>
        /// Leaves both values null; a null DocEntry is skipped during linking.
        /// </summary>
        public Predacessor()
        { 
        
        }
    }
}
