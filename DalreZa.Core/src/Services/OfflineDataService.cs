using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Data;

namespace DalreZa.Core.Services
{
    /// <summary>
    /// Keeps checklists and inspection history in the local MobileDbContext store. Each data method
    /// opens its own context through CreateDb and disposes it before returning, so calls share no
    /// tracked entities. Inspections move through SynchronizationStatus: CreateInspection writes
    /// New, UpdateInspection moves anything past New to Updated, GetUpdatedInspections returns New
    /// and Updated ones with their details, and UpdateHistoryInspectionStatus sets the status
    /// afterwards.
    /// </summary>
    public class OfflineDataService : IOfflineDataService, IDataService
    {
        /// <summary>
        /// Receives exceptions caught in the try blocks. Those methods report failure through their
        /// return value (Guid.Empty, 0 or false) rather than throwing.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Used only in CreateInspection, to turn the answered CheckListItem list into
        /// HistoryInspectionDetail rows.
        /// </summary>
        private readonly IMapper mapper;
        /// <summary>
        /// Supplies the current profile, whose Id and LocationText are stamped onto created and
        /// updated inspections.
        /// </summary>
        private readonly ISettingsService settingsService;

        public OfflineDataService(ILogger logger, IMapper mapper, ISettingsService settingsService)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.settingsService = settingsService;
        }

        [Obsolete("Use ISettingsService.GetCurrentUser instead")]
        public Task<UserProfile> GetUser(string emailAddress) => throw new NotImplementedException("Use ISettingsService.GetCurrentUser instead");

        public Task<Guid> GetUserIdAsync(string emailAddress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A new context per call. Callers dispose it with await using, so entities returned from a
        /// method are no longer tracked.
        /// </summary>
        private static MobileDbContext CreateDb() => new MobileDbContext();

        public async Task<IList<CheckList>> GetCheckLists(string userId)
        {
            await using var db = CreateDb();
            return await db.CheckLists.ToListAsync();
        }

        public async Task<IList<CheckListItem>> GetCheckListItems(string checkListId)
        {
            await using var db = CreateDb();
            // checkListId must parse as a Guid; it is converted inside the query.
            return await db.CheckListItems.Where(e => e.CheckListId == new Guid(checkListId)).ToListAsync();
        }

        /// <summary>
        /// Builds one HistoryInspection from the current profile and the answered items, then saves
        /// it with its details. SWA is true when any item is Red; for example, Green, Green and Red
        /// gives true. Returns the new Id, or Guid.Empty after logging an exception.
        /// </summary>
        public async Task<Guid> CreateInspection(Guid userId, Guid checkListId, string checkListName, IList<CheckListItem> checkListItems)
        {
            try
            {
                var profile = await settingsService.GetCurrentUser();

                await using var db = CreateDb();

                // Always add completed results in users history
                var inspection = new HistoryInspection
                {
                    Id = Guid.NewGuid(),
                    Created = DateTime.Now,
                    UserId = profile.Id,
                    CheckListId = checkListId,
                    CheckListName = checkListName,
                    LocationName = profile.LocationText,
                    SynchronizationStatus = SynchronizationStatus.New,
                    SWA = checkListItems.Any(e => e.Status == CheckItemStatus.Red),
                    Details = mapper.Map<IList<HistoryInspectionDetail>>(checkListItems)
                };
                // Adding the header also tracks the mapped Details reachable from it, so the
                // single save below writes the header and its detail rows together.
                await db.AddAsync(inspection);
                await db.SaveChangesAsync();
                return inspection.Id;
            }
            catch (Exception exception)
            {
                await logger.LogException(exception);
                // Guid.Empty is the failure signal; no inspection row was written.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns the number of rows SaveChanges wrote, or 0 when the inspection is missing or an
        /// exception was logged.
        /// </summary>
        public async Task<int> UpdateInspection(Guid userId, Guid inspectionId, string checkListName, IList<InspectionDetail> inspectionDetails)
        {
            try
            {
                var profile = await settingsService.GetCurrentUser();

                await using var db = CreateDb();

                // SingleOrDefaultAsync throws if two rows share the Id; the catch then returns 0.
                var inspection = await db.HistoryInspections.SingleOrDefaultAsync(e => e.Id == inspectionId);
                if(inspection == null)
                {
                    await logger.LogException(new InvalidDataException($"Inspection with Guid '{inspectionId}' does not exist when trying to update"));
                    return 0;
                }

                inspection.CheckListName = checkListName;
                inspection.LocationName = profile.LocationText;
                // Only inspections already past New are moved to Updated, so GetUpdatedInspections
                // picks them up again for upload; an inspection still New keeps its status. The SWA
                // flag always follows the new answers.
                inspection.SWA = inspectionDetails.Any(e => e.Status == Status.Red);
                if(inspection.SynchronizationStatus != SynchronizationStatus.New)
                {
                    inspection.SynchronizationStatus = SynchronizationStatus.Updated;
                }

                // Update details
                var existingDetails = await db.HistoryInspectionDetails.Where(e => e.HistoryInspectionId == inspectionId).ToListAsync();
                // Stored details are matched by Id against the incoming list. Incoming details
                // with no stored row are not added. Stored rows with no incoming match are logged
                // and left as they were.
                foreach (var historyInspectionDetail in existingDetails)
                {
                    // Duplicate Ids in inspectionDetails make SingleOrDefault throw; the catch
                    // returns 0 and nothing is saved.
                    var updated = inspectionDetails.SingleOrDefault(e => e.Id == historyInspectionDetail.Id);
                    if(updated == null)
                    {
                        await logger.LogInfo($"Updated Inspection Detail Id {historyInspectionDetail.Id} not found when updating Inspection Id {inspection.Id}");
                        continue;
                    }

                    // The incoming Status becomes the stored Answer, and Text becomes
                    // CheckListItemName.
                    historyInspectionDetail.Answer = updated.Status;
                    historyInspectionDetail.CheckListItemName = updated.Text;
                }

                // One save writes the header and detail changes together. For example, a changed
                // header plus three changed details returns 4.
                return await db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                await logger.LogException(exception);
                return 0;
            }
        }


        public async Task<IList<HistoryInspection>> GetHistory(Guid userId, CancellationTokenSource tokenSource = null)
        {
            await using var db = CreateDb();
            // Loads header rows only; their Details are fetched separately through
            // GetHistoryDetails.
            return await db.HistoryInspections.Where(e => e.UserId == userId).ToListAsync();
        }

        public async Task<IList<HistoryInspection>> GetUpdatedInspections(Guid userId)
        {
            await using var db = CreateDb();
            // Includes Details so each inspection is returned complete. This query does not change
            // the status; within this class, UpdateHistoryInspectionStatus is what moves it.
            return await db.HistoryInspections.Include(e => e.Details).Where(e => e.UserId == userId && (e.SynchronizationStatus == SynchronizationStatus.New || e.SynchronizationStatus == SynchronizationStatus.Updated)).ToListAsync();
        }

        public async Task<IList<HistoryInspectionDetail>> GetHistoryDetails(Guid inspectionId, CancellationTokenSource tokenSource = null)
        {
            await using var db = CreateDb();
            return await db.HistoryInspectionDetails.Where(e => e.HistoryInspectionId == inspectionId).ToListAsync();
        }

        /// <summary>
        /// Upserts by Id: unknown checklists are added, and known ones get their values copied
        /// over. A null list throws before the try, so it is not logged. All writes go in the
        /// single save at the end.
        /// </summary>
        public async Task<bool> SaveCheckLists(IList<CheckList> checkLists)
        {
            if(checkLists == null) { throw new ArgumentNullException(nameof(checkLists)); }

            try
            {
                await using var db = CreateDb();
                foreach (var checkList in checkLists)
                {
                    var existing = await db.CheckLists.SingleOrDefaultAsync(e => e.Id == checkList.Id);
                    if (existing == null)
                    {
                        await db.AddAsync(checkList);
                        continue;
                    }

                    // SetValues copies scalar property values onto the tracked row; navigation
                    // properties are not replaced.
                    db.Entry(existing).CurrentValues.SetValues(checkList);
                }
                await db.SaveChangesAsync();
                return true;
            }
            catch (Exception exception)
            {
                await logger.LogException(exception);
                return false;
            }
        }

        /// <summary>
        /// Replaces the checklist's items: deletes the stored ones and saves, then adds the
        /// incoming ones. Because the delete is committed by the first save, an exception in the
        /// add step returns false with the old items already removed.
        /// </summary>
        public async Task<bool> SaveCheckListItems(Guid checkListId, IList<CheckListItem> checkListItems)
        {
            if(checkListItems == null) { throw new ArgumentNullException(nameof(checkListItems)); }

            try
            {
                await using var db = CreateDb();
                var existing = await db.CheckListItems.Where(e => e.CheckListId == checkListId).ToListAsync();
                db.RemoveRange(existing);
                await db.SaveChangesAsync();

                foreach (var checkListItem in checkListItems)
                {
                    // Stamps every incoming item with checkListId. This changes the caller's
                    // objects, so items attach to this checklist whatever they held before.
                    checkListItem.CheckListId = checkListId;
                }
                await db.AddRangeAsync(checkListItems);
                await db.SaveChangesAsync();
                return true;
            }
            catch (Exception exception)
            {
                await logger.LogException(exception);
                return false;
            }
        }

        public async Task<bool> HistoryInspectionExist(Guid id)
        {
            await using var db = CreateDb();
            // Existence check by Id without loading the row.
            return await db.HistoryInspections.AnyAsync(e => e.Id == id);
        }

        /// <summary>
        /// No try here, so exceptions reach the caller. Returns true when at least one row was
        /// written; details attached to the inspection are added with it.
        /// </summary>
        public async Task<bool> CreateHistoryInspection(HistoryInspection inspection)
        {
            await using var db = CreateDb();
            await db.AddAsync(inspection);
            return await db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Returns false and logs when originalId is not found.
        /// </summary>
        public async Task<bool> ReplaceHistoryInspection(Guid originalId, HistoryInspection newInspection)
        {
            await using var db = CreateDb();
            var existingInspection = await db.HistoryInspections.Include(e=>e.Details).SingleOrDefaultAsync(e=>e.Id == originalId);
            if(existingInspection == null)
            {
                await logger.LogException(new InvalidDataException($"Inspection with Id {originalId} not found when trying to replace it"));
                return false;
            }

            db.Remove(existingInspection);
            // Each detail is removed explicitly alongside the header rather than left to the
            // database.
            foreach (var existingInspectionDetail in existingInspection.Details)
            {
                db.Remove(existingInspectionDetail);
            }
            // This first save commits the deletes and detaches the removed entities. That lets
            // newInspection carry the same Id without a tracking conflict in the second save.
            await db.SaveChangesAsync();
            db.Add(newInspection);
            return await db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Returns false when the Id is missing. It also returns false when the status already
        /// equals newStatus, because SaveChanges then writes 0 rows.
        /// </summary>
        public async Task<bool> UpdateHistoryInspectionStatus(Guid id, SynchronizationStatus newStatus)
        {
            await using var db = CreateDb();
            var existingInspection = await db.HistoryInspections.SingleOrDefaultAsync(e => e.Id == id);
            if(existingInspection == null)
            {
                await logger.LogException(new InvalidDataException($"Inspection with Id {id} not found when trying to update its status to {newStatus}"));
                return false;
            }

            existingInspection.SynchronizationStatus = newStatus;
            return await db.SaveChangesAsync() > 0;
        }

        public Task<UserProfile> GetUserUsingId(string id)
        {
            throw new NotImplementedException();
        }
    }
}
