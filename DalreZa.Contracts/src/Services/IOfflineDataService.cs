/*
 * Extends the data service with local storage. It saves checklists and their items, and it
 * creates, replaces and checks for history inspections. It also changes an inspection's
 * synchronization state and lists a user's updated inspections.
 */
using DalreZa.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface IOfflineDataService : IDataService
    {
        Task<bool> SaveCheckLists(IList<CheckList> checkList);

        Task<bool> SaveCheckListItems(Guid checkListId, IList<CheckListItem> checkListItems);

        Task<bool> HistoryInspectionExist(Guid id);

        Task<bool> CreateHistoryInspection(HistoryInspection inspection);

        Task<bool> ReplaceHistoryInspection(Guid id, HistoryInspection inspection);

        /// <summary>
        /// Sets the SynchronizationStatus that HistoryInspection.Cloud reads.
        /// </summary>
        Task<bool> UpdateHistoryInspectionStatus(Guid id, SynchronizationStatus newStatus);

        Task<IList<HistoryInspection>> GetUpdatedInspections(Guid userId);
    }
}
