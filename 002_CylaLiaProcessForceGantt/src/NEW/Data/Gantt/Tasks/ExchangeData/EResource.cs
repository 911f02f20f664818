/*
 * Holds one resource as it travels in the scheduling exchange package: its code, name, type,
 * calendar, group, infinite-capacity flag, available count, sort settings and up to eight optional
 * info columns. It is a plain serializable bag of properties with no logic, so every value is
 * whatever the producer or the XML serializer put there.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Scheduling.Settings;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class EResource
    {
        /// <summary>
        /// Backing list for AdditionalData; it starts null and stays null until a caller or the
        /// deserializer assigns a list, so readers must check it before use.
        /// </summary>
        private List<AdditionalResourceData> _additionalData;

        public List<AdditionalResourceData> AdditionalData
        {
            get
            {
                return _additionalData;
            }
            set
            {
                _additionalData = value;
            }
        }

        public string ResourceCode { get; set; }
        public string ResourceName { get; set; }
        public ResourceType ResourceType { get; set; }
        public ECallendar Callendar { get; set; }
        public string ResourceGroupName { get; set; }
        public string ResourceGroupCode { get; set; }
        public bool InfiniteResource { get; set; }

        /// <summary>
        /// Each of the eight info slots is a triple: an active flag, a display label that starts as
        /// "Info n", and the value itself.
        /// </summary>
        public bool InfoActive1 { get; set; }
        public string InfoLabel1 { get; set; } = "Info 1";
        public string Info1 { get; set; }

        public bool InfoActive2 { get; set; }
        public string InfoLabel2 { get; set; } = "Info 2";

        public string Info2 { get; set; }
        public bool InfoActive3 { get; set; }
        public string InfoLabel3 { get; set; } = "Info 3";
        public string Info3 { get; set; }
        public bool InfoActive4 { get; set; }
        public string InfoLabel4 { get; set; } = "Info 4";
        public string Info4 { get; set; }
        public bool InfoActive5 { get; set; }
        public string InfoLabel5 { get; set; } = "Info 5";
        public string Info5 { get; set; }
        public bool InfoActive6 { get; set; }
        public string InfoLabel6 { get; set; } = "Info 6";
        public string Info6 { get; set; }
        public bool InfoActive7 { get; set; }
        public string InfoLabel7 { get; set; } = "Info 7";

        public string Info7 { get; set; }
        public bool InfoActive8 { get; set; }
        public string InfoLabel8 { get; set; } = "Info 8";
        public string Info8 { get; set; }
        public string SortSettings { get; set; }
        public int AvailableResources { get; set; }

    }
}
