/*
 * Describes one recorded inspection for a user and checklist, holding its detail rows, the
 * checklist and location names, and a synchronization state.
 */
using System;
using System.Collections.Generic;

namespace DalreZa.Contracts.Models
{
    public class HistoryInspection
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public DateTime Created { get; set; }

        public bool SWA { get; set; }

        /// <summary>
        /// True for every state except Synchronized, so New, Updated and Failed inspections all
        /// report Cloud as true.
        /// </summary>
        public bool Cloud => SynchronizationStatus != SynchronizationStatus.Synchronized;

        public SynchronizationStatus SynchronizationStatus { get; set; }

        public Guid CheckListId { get; set; }

        public string CheckListName { get; set; }

        public string LocationName { get; set; }

        public ICollection<HistoryInspectionDetail> Details { get; set; }
    }
}
