/*
 * Serializable record of one operation for the Pert view. It holds plain settable values for code,
 * name, sequence, order, status, times and quantities, plus read-only label properties. Each label
 * getter asks the translation service for a fixed message key on every read, so the text follows
 * the current translation and is never stored. Times and quantities are kept as strings and are
 * never parsed here.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    [System.Serializable()]
    public class OperationData
    {
        public string OperationCode { set; get; }
        public string OperationName { set; get; }
        public int Sequence { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// The label properties have no setter, so XmlSerializer (used by
        /// PertOperationDataCollection) does not write them. After a load they are read fresh from
        /// the translation service.
        /// </summary>
        public string SequenceName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSequence"); } }
        public string Name { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_NAME_FIELD"); } }
        public int ForwardOrder { get; set; }
        public int BackwardOder { get; set; }
        /// <summary>
        /// There is no initializer, so this stays null after construction, and also after an XML
        /// load when its element is absent.
        /// </summary>
        public List<string> Predacessords { get; set; }
        public string ID { get; set; }
        public bool OperationRelationMapExtendedVisibility { get; set; }
        public string StatusName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartStatus"); } }
        public string TotalTimeName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartTotalTime"); } }
        public string PlannedStartName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartPlannedStart"); } }
        public string PlannedEndName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartPlannedEnd"); } }
        public string ActualStartName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartActualStart"); } }
        public string ActualEndName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartActualEnd"); } }
        public string PlannedQuantityName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartPlannedQuantity"); } }
        public string ActualQuantityName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartActualQuantity"); } }
        public string ScrapQuantityName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartScrapQuantity"); } }
        public string ReworkQuantityName { get { return CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartReworkQuantity"); } }
        
        public string Status { get; set; }
        public bool IsHolded { get; set; }
        /// <summary>
        /// These are display strings with no parsing or validation, so any text, including null, is
        /// accepted.
        /// </summary>
        public string TotalTime { get; set; }
        public string PlannedStart { get; set; }
        public string PlannedEnd { get; set; }
        public string PlannedQuantity { get; set; }
        public string ActualStart { get; set; }
        public string ActualEnd { get; set; }
        public string ActualQuantity { get; set; }
        public string ScrapQuantity { get; set; }
        public string ReworkQuantity { get; set; }
    }
}
