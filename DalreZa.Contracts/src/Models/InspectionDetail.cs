/*
 * Carries one checklist item's text and answer status, the row type that UpdateInspection
 * receives.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace DalreZa.Contracts.Models
{
    public class InspectionDetail
    {
        public Guid Id { get; set; }

        public Guid CheckListItemId { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Starts as Yellow, so an untouched item serializes as "Yellow".
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Status Status { get; set; } = Status.Yellow;
    }
}
