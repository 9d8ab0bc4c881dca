/*
 * Keeps local inspection data in step with the API using a one-shot timer that re-arms itself
 * after each pass. Each pass runs two jobs side by side: an hourly pull of checklists and their
 * items into offline storage, and a push of locally created or edited inspections followed by a
 * daily pull of server history. The Enabled flag and connectivity events together decide whether
 * the timer runs. Listeners learn of changes through two events raised from inside the pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using Timer = System.Timers.Timer;

namespace DalreZa.Core.Services
{
	public class SynchronizationService : ISynchronizationService
	{
		private readonly Timer timer;
		private readonly ILogger logger;
		private readonly IDataService apiDataService;
		private readonly IOfflineDataService offlineDataService;
		private readonly IConnectivityService connectivityService;
		private readonly ISettingsService settingsService;
		private readonly IMapper mapper;
		private bool enabled;
		/// <summary>
		/// Set for the whole of a pass. With AutoReset off, the timer reports itself disabled while
		/// its handler runs, so timer.Enabled alone cannot tell Start that a pass is in progress.
		/// </summary>
		private volatile bool passRunning;

		public event InspectionHistoryDataChangedEventHandler InspectionHistoryDataChanged;
		public event NewInspectionHistoryLoadedEventHandler NewInspectionHistoryLoaded;
		
		/// <summary>
		/// Both schedules start at construction time, so the first pass runs both pulls. Each is
		/// then moved forward from its previous value, not from the current time.
		/// </summary>
		private DateTime nextDatafilesSynchronizationTimestamp = DateTime.Now;
		private DateTime nextInspectionHistorySynchronizationTimestamp = DateTime.Now;
		
		public SynchronizationService(
			ILogger logger,
			IDataService apiDataService, 
			IOfflineDataService offlineDataService,
			IConnectivityService connectivityService, 
			ISettingsService settingsService, 
			IMapper mapper)
		{
			this.logger = logger;
			this.apiDataService = apiDataService;
			this.offlineDataService = offlineDataService;
			this.connectivityService = connectivityService;
			this.settingsService = settingsService;
			this.mapper = mapper;

			connectivityService.OnlineStatusChanged += ConnectivityServiceOnOnlineStatusChanged;

			// The 100 ms interval only delays the very first pass. Each pass's finally replaces it
			// with 10 seconds, so a later Start after Stop waits 10 seconds.
			timer = new Timer(100) {AutoReset = false};
			timer.Elapsed += TimerOnElapsed;
		}

		private void ConnectivityServiceOnOnlineStatusChanged(object sender, OnlineStatusChangedEventArgs e)
		{
			// Going online restarts the timer only if sync is enabled. Going offline stops it
			// regardless of Enabled, and Enabled is kept so the timer comes back when connectivity
			// returns.
			if (e.IsOnline)
			{
				if (enabled)
				{
					Start();
				}
			}
			else
			{
				Stop();
			}
		}
		
		public bool Enabled
		{
			get => enabled;
			set
			{
				enabled = value;
				if (enabled)
				{
					if (!timer.Enabled && connectivityService.IsOnline)
					{
						Start();
					}
				}
				else
				{
					if (timer.Enabled)
					{
						Stop();
					}
				}
			}
		}

		/// <summary>
		/// async void because it is an event handler. An exception is logged, and the finally
		/// re-arms the timer while the service is enabled and online.
		/// </summary>
		private async void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			passRunning = true;
			try
			{
				// Both jobs start before either is awaited, so they run concurrently and each
				// reads the current user on its own. SynchronizeInspections catches its own
				// failures, so the catch below chiefly sees errors from the datafile pull.
				var taskDatafiles = PullDatafilesIfNeeded();
				var taskInspections = SynchronizeInspections();
				await Task.WhenAll(taskDatafiles, taskInspections);
			}
			catch (Exception ex)
			{
				await logger.LogException(ex);
			}
			finally
			{
				// After the first tick every pass runs 10 seconds after the previous one ends; the
				// hourly and daily schedules are enforced by the timestamps, not the interval. Setting
				// the interval arms the timer too, so it is set only while enabled and online.
				passRunning = false;
				if (enabled && connectivityService.IsOnline)
				{
					timer.Interval = 10000;
					timer.Start();
				}
			}
		}

		private async Task PullDatafilesIfNeeded()
		{
			if (nextDatafilesSynchronizationTimestamp > DateTime.Now)
			{
				await logger.LogInfo($"Skipping to Pull Datafiles. Next pull is scheduled on {nextDatafilesSynchronizationTimestamp:u}");
				return;
			}

			var user = await settingsService.GetCurrentUser();
			// Returning here leaves the timestamp unchanged, so the pull is retried on the next
			// pass, about 10 seconds later.
			if (user == null)
			{
				await logger.LogInfo("No current user set when trying to Pull Datafiles");
				return;
			}
			
			var checkListsFromApi = await apiDataService.GetCheckLists(user.Id.ToString());
			
			// Items are fetched only if the checklists were saved. A failed save skips them but
			// still advances the schedule below.
			var success = await offlineDataService.SaveCheckLists(checkListsFromApi);
			if (success)
			{
				foreach (var checkList in checkListsFromApi)
				{
					var checkListItemsFromApi = await apiDataService.GetCheckListItems(checkList.Id.ToString());
					if (checkListItemsFromApi != null)
					{
						await offlineDataService.SaveCheckListItems(checkList.Id, checkListItemsFromApi);
					}
				}
			}

			// An exception above skips this line, so a failed pull is retried on the next pass.
			// Because the hour is added to the old timestamp, a long gap is made up in a burst: if
			// the pull was due at 10:00 but first runs at 12:30, pulls run on three passes in a
			// row (moving the timestamp to 11:00, 12:00 and 13:00) before skipping resumes.
			nextDatafilesSynchronizationTimestamp += new TimeSpan(1, 0, 0);
		}
		
		private async Task SynchronizeInspections()
		{
			// Reported as a single InspectionHistoryDataChanged in the finally, even when a later
			// step throws.
			var dataChanged = false;

			try
			{
				var user = await settingsService.GetCurrentUser();
				if (user == null)
				{
					logger.LogInfo("Current User Not found when trying to Sync Inspections");
					return;
				}

				// Local changes are pushed before server history is pulled, so a just-created
				// inspection already carries its server Id when the history check below looks it
				// up by Id.
				var updatedInspections = await offlineDataService.GetUpdatedInspections(user.Id);
				foreach (var updatedInspection in updatedInspections)
				{
					await logger.LogInfo($"Synchronizing updated Inspection Id {updatedInspection.Id}...");
					try
					{
						switch (updatedInspection.SynchronizationStatus)
						{
							case SynchronizationStatus.New:
								// The local Id is kept because the record is replaced under it
								// once the server assigns a new Id. A default return from
								// CreateInspection means the create failed.
								var originalLocalId = updatedInspection.Id;
								var items = mapper.Map<IList<CheckListItem>>(updatedInspection.Details);
								var newInspectionId = await apiDataService.CreateInspection(user.Id, updatedInspection.CheckListId, updatedInspection.CheckListName, items);
								dataChanged = true;
								
								if (newInspectionId != default)
								{
									updatedInspection.Id = newInspectionId;
									updatedInspection.SynchronizationStatus = SynchronizationStatus.Synchronized;
									updatedInspection.Details = await apiDataService.GetHistoryDetails(updatedInspection.Id);
									await offlineDataService.ReplaceHistoryInspection(originalLocalId, updatedInspection);
									await logger.LogInfo($"New Inspection Id {newInspectionId} created from local Inspection Id {originalLocalId}");
								}
								else
								{
									await logger.LogInfo($"New Inspection With Local Id {originalLocalId} failed to create. Updating status to Failed. Please see previous log message for the details");
									await offlineDataService.UpdateHistoryInspectionStatus(originalLocalId, SynchronizationStatus.Failed);
								}
								break;
							
							case SynchronizationStatus.Updated:
								var details = mapper.Map<IList<InspectionDetail>>(updatedInspection.Details);
								var updateResult = await apiDataService.UpdateInspection(user.Id, updatedInspection.Id, updatedInspection.CheckListName, details);
								// Any non-negative result counts as success. Only a negative
								// result marks the inspection Failed, and only success sets
								// dataChanged.
								if (updateResult >= 0)
								{
									dataChanged = true;
									await offlineDataService.UpdateHistoryInspectionStatus(updatedInspection.Id, SynchronizationStatus.Synchronized);
									await logger.LogInfo($"Updated Inspection Id {updatedInspection.Id} synchronized");
								}
								else
								{
									await logger.LogInfo($"Inspection Id {updatedInspection.Id} update failed. Updating status to Failed. Please see previous log message for the details");
									await offlineDataService.UpdateHistoryInspectionStatus(updatedInspection.Id, SynchronizationStatus.Failed);
								}
								break;
							
							// continue skips to the next inspection; statuses other than New and
							// Updated are left unchanged.
							default:
								continue;
						}
					}
					catch (Exception exIndividual)
					{
						// Caught per inspection so one failure does not stop the rest; the failed
						// inspection keeps its current status.
						await logger.LogException(new ApplicationException($"Failed to Synchronize updated Inspection Id {updatedInspection.Id}", exIndividual));
					}
				}

				
				if (nextInspectionHistorySynchronizationTimestamp < DateTime.Now)
				{
					var onlineInspections = await apiDataService.GetHistory(user.Id);
					// Newest first, so NewInspectionHistoryLoaded fires for recent inspections
					// before older ones. Inspections already stored under the same Id are skipped.
					foreach (var historyInspection in onlineInspections.OrderByDescending(x => x.Created))
					{
						try
						{
							var exist = await offlineDataService.HistoryInspectionExist(historyInspection.Id);
							if (exist)
							{
								continue;
							}

							historyInspection.Details = await apiDataService.GetHistoryDetails(historyInspection.Id);
							historyInspection.SynchronizationStatus = SynchronizationStatus.Synchronized;
							historyInspection.Created = historyInspection.Created.ToLocalTime();

							await offlineDataService.CreateHistoryInspection(historyInspection);
							
							NewInspectionHistoryLoaded?.Invoke(this, historyInspection, false);
							dataChanged = true;
						}
						catch (Exception exIndividual)
						{
							await logger.LogException(new ApplicationException($"Failed to pull down Synchronize Inspection Id {historyInspection.Id}", exIndividual));
						}
					}

					// Advanced even if single inspections failed above. If GetHistory itself
					// throws, the outer catch skips this line and the pull is retried on the next
					// pass.
					nextInspectionHistorySynchronizationTimestamp += new TimeSpan(24, 0, 0);
				}
				else
				{
					await logger.LogInfo($"Skipping to Synchronize Inspections. Next pull is scheduled on {nextInspectionHistorySynchronizationTimestamp:u}");
				}
			}
			catch (Exception ex)
			{
				await logger.LogException(new ApplicationException("Failed to Synchronize Inspections", ex));
			}
			finally
			{
				if (dataChanged)
				{
					InspectionHistoryDataChanged?.Invoke(this);
				}
			}
		}
		
		/// <summary>
		/// Start and Stop are idempotent; they only log when the timer is already in the requested
		/// state. While a pass runs, Start leaves the timer to that pass's finally.
		/// </summary>
		private void Start()
		{
			if (!timer.Enabled && !passRunning)
			{
				timer.Start();
				logger.LogInfo("Synchronization service timer started");
			}
			else
			{
				logger.LogInfo("Synchronization service timer already started");
			}
		}

		private void Stop()
		{
			// Stopping does not cancel a pass that is already running. That pass's finally re-arms
			// the timer only if the service is still enabled and online.
			if (timer.Enabled)
			{
				timer.Stop();
				logger.LogInfo("Synchronization service timer stopped");
			}
			else
			{
				logger.LogInfo("Synchronization service timer already stopped");
			}
		}
	}
}
