/*
 * Records one answered checklist item within a history inspection, linked to its parent both by
 * HistoryInspectionId and by the HistoryInspection navigation property.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace DalreZa.Contracts.Models
{
    public class HistoryInspectionDetail
    {
        public Guid Id { get; set; }

        public Guid HistoryInspectionId { get; set; }

        public DateTime Created { get; set; }

        public int SortOrder { get; set; }

        public Guid CheckListItemId { get; set; }

        public string Code { get; set; }

        public string CheckListItemName { get; set; }

        /// <summary>
        /// Json.NET writes and reads this as the enum name, such as "Green", rather than its
        /// number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Status Answer { get; set; }

        public HistoryInspection HistoryInspection { get; set; }
    }
}
