/*
 * Remote data operations for users, checklists and inspections. Most calls are keyed by Guid,
 * though the user and checklist lookups take string ids. CreateInspection returns the new
 * inspection's Guid, which UpdateInspection then takes together with the detail rows.
 */
using DalreZa.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface IDataService
    {
        Task<Guid> GetUserIdAsync(string emailAddress);

        Task<UserProfile> GetUserUsingId(string id);

        Task<UserProfile> GetUser(string emailAddress);

        Task<IList<CheckList>> GetCheckLists(string userId);

        Task<IList<CheckListItem>> GetCheckListItems(string checkListId);

        Task<Guid> CreateInspection(Guid userId, Guid checkListId, string checkListName, IList<CheckListItem> checkListItems);

        Task<int> UpdateInspection(Guid userId, Guid inspectionId, string checkListName, IList<InspectionDetail> inspectionDetails);

        /// <summary>
        /// The token source defaults to null, so callers may leave out cancellation for the history
        /// calls.
        /// </summary>
        Task<IList<HistoryInspection>> GetHistory(Guid userId, CancellationTokenSource tokenSource = null);

        Task<IList<HistoryInspectionDetail>> GetHistoryDetails(Guid inspectionId, CancellationTokenSource tokenSource = null);
    }
}
