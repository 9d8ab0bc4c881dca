/*
 * Drives one inspection screen, either creating a new inspection from a checklist or editing a
 * stored one handed over through Prepare. Prepare runs first and sets the stored inspection.
 * Initialize then loads the current user and fills the call-button texts and numbers, and
 * ViewCreated loads either the user's checklists or the stored inspection's details. Red answers
 * go through a confirm dialog and can open the SWA stop screen, and the SWA card stays visible
 * while any item is Red. ManualBackCommand decides whether anything changed, creates or updates
 * the inspection through the data service, and then closes the screen or offers a retry dialog.
 */
using AutoMapper;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using DalreZa.Contracts.Interactions;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Events;
using DalreZa.Core.Helpers;
using DalreZa.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalreZa.Core.ViewModels
{
    /// <summary>
    /// Receives an optional HistoryInspection through Prepare. When none is given, or null is
    /// given, IsEditMode is false and the screen builds a new inspection.
    /// </summary>
    public class InspectionViewModel : BaseViewModel, IMvxViewModel<HistoryInspection>
    {
        /// <summary>
        /// Chooses which of the user's numbers DialNumber uses and which not-available text goes
        /// with it.
        /// </summary>
        public enum CallType
        {
            SuperVisor,
            OiHotline,
            GlobalVp,
        }

        private readonly IOfflineDataService dataService;
        private readonly ISettingsService settingsService;
        public readonly IDeviceService deviceService;
        private readonly IMvxTextProvider translationProvider;
        private readonly IMapper mapper;

        /// <summary>
        /// Set only by Prepare. Whether it is null decides edit mode for the whole lifetime of the
        /// view model.
        /// </summary>
        private HistoryInspection HistoricalInspection;
        /// <summary>
        /// Stored details loaded in edit mode. UpdateInspection uses them to carry record Ids, and
        /// needToSave uses them to detect changed answers.
        /// </summary>
        private IList<HistoryInspectionDetail> HistoricalInspectionDetails;
        private readonly IMvxMainThreadAsyncDispatcher dispatcher;

        #region Variables

        /// <summary>
        /// Holding the token in a field keeps the messenger subscription alive until ViewDestroy
        /// disposes it.
        /// </summary>
        private readonly MvxSubscriptionToken swaCardlistener;

        private string inspectionText;
        private string locationText;
        private string supervisorPhoneNo = string.Empty;
        private string oiHotLinePhoneNo = string.Empty;
        private string globalVPPhoneNo = string.Empty;
        private string supervisorText = string.Empty;
        private string oiHotLineText = string.Empty;
        private string globalVPText = string.Empty;
        private IList<CheckListItem> items;
        private IList<CheckList> _checkLists = new List<CheckList>();
        /// <summary>
        /// Stays Guid.Empty until a checklist is chosen or a stored inspection finishes loading.
        /// needToSave reports nothing to save while it is empty.
        /// </summary>
        private Guid selectedCheckListId { get; set; }

        /// <summary>
        /// Built per user in Initialize, for example "LAST_CHECK_LIST_" followed by the user Id. It
        /// remembers the last checklist that user chose.
        /// </summary>
        private string lastCheckListIdKey = string.Empty;

        /// <summary>
        /// Blocks repeated back taps. Once set, only the retry choice in the error dialog clears
        /// it, so after a successful save further taps are ignored.
        /// </summary>
        private bool isClicked = false;

        protected UserProfile User { get; private set; }

        private bool _checkListSelectionVisible;
        public MvxInteraction<bool> ResetQuestionStatus { get; set; } = new MvxInteraction<bool>();

        /// <summary>
        /// Prevents a second save from starting while one is running. It is cleared in the finally
        /// block even when saving fails.
        /// </summary>
        private bool isSaving = false;

        private readonly MvxInteraction<CheckListSelection> interactionCheckLists = new MvxInteraction<CheckListSelection>();

        private bool _swaCardVisible;

        #endregion

        public InspectionViewModel(IMvxNavigationService navigation, IMvxMessenger messenger, ILogger logger, IOfflineDataService dataService,
            IDeviceService deviceService, ISettingsService settingsService, IMvxMainThreadAsyncDispatcher dispatcher,
            IMvxTextProvider translationProvider, IMapper mapper) : base(navigation, logger, messenger)
        {
            this.dataService = dataService;
            this.settingsService = settingsService;
            this.deviceService = deviceService;
            this.dispatcher = dispatcher;
            this.translationProvider = translationProvider;
            this.mapper = mapper;

            // The SWA screen sends this event when it has been shown, which allows navigateToSwa
            // to open it again later.
            swaCardlistener = this.messenger.Subscribe<SWAShownEvent>((msg) =>
            {
                canNavigateToSwa = true;
            });

            isClicked = false;

        }

        public void Prepare(HistoryInspection parameter)
        {
            HistoricalInspection = parameter;
        }

        /// <summary>
        /// Disposing the token ends the SWAShownEvent subscription together with the view.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing)
        {
            base.ViewDestroy(viewFinishing);
            if (swaCardlistener != null)
            {
                swaCardlistener.Dispose();
            }
        }

        public bool IsEditMode => HistoricalInspection != null;

        #region Properties For Binding

        public string InspectionText
        {
            get => inspectionText;
            set => SetProperty(ref inspectionText, value);
        }

        public string LocationText
        {
            get => locationText;
            set => SetProperty(ref locationText, value);
        }

        /// <summary>
        /// Every new list refreshes the SWA card. A status change made inside the existing list
        /// does not pass through this setter, so CheckListItemStatusChanged refreshes the card
        /// itself.
        /// </summary>
        public IList<CheckListItem> CheckItems
        {
            get => items;
            set
            {
                SetProperty(ref items, value);
                updateSWACard();
            }
        }

        public IList<CheckList> CheckLists
        {
            get => _checkLists;
            private set => SetProperty(ref _checkLists, value);
        }
        #endregion

        /// <summary>
        /// ViewCreated, the save methods and SetupButtons all read User, so this must finish first.
        /// The settings key depends on User.Id.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            User = await settingsService.GetCurrentUser();
            lastCheckListIdKey = $"LAST_CHECK_LIST_{User.Id}";

            SetupButtons();

        }

        /// <summary>
        /// New inspections take the location from the user profile and pick a checklist. Edited
        /// ones take everything from the stored inspection. Either way the SWA card is refreshed at
        /// the end.
        /// </summary>
        public override async void ViewCreated()
        {
            base.ViewCreated();

            if (!IsEditMode)
            {
                LocationText = User.LocationText;
                await LoadCheckLists();
            }
            else
            {
                await LoadInspection();
            }

            updateSWACard();
        }

        public bool CheckListSelectionVisible
        {
            get => _checkListSelectionVisible;
            set => SetProperty(ref _checkListSelectionVisible, value);
        }

        public bool SWACardVisible
        {
            get => _swaCardVisible;
            set => SetProperty(ref _swaCardVisible, value);
        }

        /// <summary>
        /// Returns true only when the data service hands back a non-empty Guid. Any exception also
        /// becomes false, so the caller shows the retry dialog instead of crashing.
        /// </summary>
        public async Task<bool> CreateInspection()
        {
            try
            {
                ActivityIndicatorVisible = true;

                Guid inspectionId = await dataService.CreateInspection(User.Id, selectedCheckListId, InspectionText,
                    CheckItems);

                return !Guid.Empty.Equals(inspectionId);
            }
            catch
            {
                return false;
            }
            finally
            {
                ActivityIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Maps the current items to details, then copies the stored record Id onto each detail
        /// whose CheckListItemId matches a stored detail. Unmatched details keep the Id the mapping
        /// gave them. If two stored details share a CheckListItemId, SingleOrDefault throws, and
        /// the catch turns that into false.
        /// </summary>
        public async Task<bool> UpdateInspection()
        {
            try
            {
                ActivityIndicatorVisible = true;

                IList<InspectionDetail> details = mapper.Map<IList<InspectionDetail>>(CheckItems);

                if (HistoricalInspectionDetails != null)
                {
                    for (int i = 0; i < details.Count; i++)
                    {
                        var historicalDetail =
                            HistoricalInspectionDetails.SingleOrDefault(hd =>
                                hd.CheckListItemId == details[i].CheckListItemId);

                        if (historicalDetail != null)
                        {
                            details[i].Id = historicalDetail.Id;
                        }
                    }
                }

                int updatedCount = await dataService.UpdateInspection(User.Id, HistoricalInspection.Id, InspectionText,
                    details);

                // Success means the service reported at least one updated record. A count of zero
                // is treated as a failed save.
                return updatedCount != 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                ActivityIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Decides whether leaving the screen must save. There is nothing to save without a chosen
        /// checklist or without items. In edit mode it saves only if some item's answer differs
        /// from its stored answer or has no stored detail; for example, three items all matching
        /// stored answers give diff 0 and the screen just closes. When stored details are null in
        /// edit mode, it always saves.
        /// </summary>
        private bool needToSave()
        {
            if (Guid.Empty.Equals(selectedCheckListId)) return false;

            if (CheckItems == null || CheckItems.Count() == 0) return false;

            if (IsEditMode)
            {
                if (HistoricalInspectionDetails != null)
                {
                    var diff = 0;
                    foreach (var checkItem in CheckItems)
                    {
                        // The stored Answer and the item status are compared by their names as
                        // strings, after GetAnswerString has turned None into Yellow.
                        var hid = HistoricalInspectionDetails.SingleOrDefault(d => d.CheckListItemId == checkItem.Id);
                        if (hid == null || hid.Answer.ToString() != GetAnswerString(checkItem.Status))
                        {
                            diff++;
                        }
                    }

                    if (diff == 0) return false;
                }
            }

            return true;
        }

        private string GetAnswerString(CheckItemStatus checkItemStatus)
        {
            // An unanswered item is compared as Yellow. An untouched item in an edited inspection
            // therefore matches a stored Yellow answer, and needToSave does not report it.
            if (checkItemStatus == CheckItemStatus.None)
            {
                return Status.Yellow.ToString();
            }
            else return checkItemStatus.ToString();
        }

        #region Commands

        /// <summary>
        /// The dialog returns true for the try-again button. That clears isClicked so
        /// ManualBackCommand can run the save again; otherwise the user is sent to the dashboard.
        /// </summary>
        private void showErrorMessage()
        {
            var details = new CustomDialogDetails()
            {
                Title = GetTranslation("General", "Error"),
                Text = GetTranslation("InspectionViewModel", "InspectionSaveError"),
                OkButtonText = GetTranslation("General", "TryAgain"),
                CancelButtonText = GetTranslation("General", "BackToHome"),
            };

            InvokeOnMainThread(async () =>
            {
                if (await navigation.Navigate<CustomDialogViewModel, CustomDialogDetails, bool>(details))
                {
                    isClicked = false;
                    ManualBackCommand.Execute();
                }
                else
                    await navigation.Navigate<DashboardViewModel>();
            });
        }

        /// <summary>
        /// A new command is built on each read, but the isClicked and isSaving fields keep the
        /// guards shared between instances.
        /// </summary>
        public IMvxCommand ManualBackCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (isClicked)  return;
                    isClicked  = true;
                    // Closing is pushed to the main thread because goBack also runs from the
                    // thank-you dialog callback.
                    Action goBack = () => InvokeOnMainThread(async () =>
                    {
                        await this.navigation.Close(this);
                    });

                    if (isSaving)
                        return;

                    try
                    {
                        isSaving = true;

                        // With nothing changed, the screen closes straight away without touching
                        // the data service.
                        if (!needToSave())
                        {
                            await this.navigation.Close(this);
                            return;
                        }
                        
                        if (IsEditMode)
                        {
                            if (await UpdateInspection())
                            {
                                goBack();
                            }
                            else
                            {
                                this.showErrorMessage();
                            }
                        }
                        else
                        {
                            if (await CreateInspection())
                            {
                                // After a successful create, the screen closes only when the user
                                // confirms the thank-you dialog. The items are passed along as the
                                // dialog's object.
                                InfoInteraction.Raise(new InformationQuestion()
                                {
                                    Title = translationProvider.GetText("", nameof(InspectionViewModel),
                                        "ThankYouTitle"),
                                    ConfirmText = translationProvider.GetText("", "General", "OK"),
                                    Question = translationProvider.GetText("", nameof(InspectionViewModel),
                                        "ThankYouText"),
                                    Object = CheckItems,
                                    ClickCallback = () => { goBack(); },
                                });
                            }
                            else
                            {
                                this.showErrorMessage();
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        isSaving = false;
                    }
                });
            }
        }

        /// <summary>
        /// The base minute-timer behaviour runs only for new inspections. While editing, the tick
        /// is ignored.
        /// </summary>
        protected override void TimerMinuteElapsed(object e)
        {
            if (!IsEditMode)
            {
                base.TimerMinuteElapsed(e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows a stored inspection. It loads its details and the user's checklists concurrently
        /// and sets selectedCheckListId only after both finish. If either load fails, the exception
        /// is logged and the id stays Guid.Empty, so needToSave later reports nothing to save.
        /// </summary>
        private async Task LoadInspection()
        {
            try
            {
                ActivityIndicatorVisible = true;

                HistoryInspection inspection = HistoricalInspection;

                InspectionText = inspection.CheckListName;
                LocationText = inspection.LocationName;
                DateText = SWADateConverter.NoTime(inspection.Created);

                // task.Result rethrows a failed load inside the continuation. That faults the
                // continuation, and WhenAll surfaces the error to the catch block.
                var loadCheckItemsTask = dataService.GetHistoryDetails(inspection.Id).ContinueWith(task =>
                {
                    HistoricalInspectionDetails = task.Result;
                    // Details are sorted by SortOrder before mapping, so items appear in the
                    // checklist's order.
                    CheckItems = mapper.Map<IList<CheckListItem>>(HistoricalInspectionDetails.OrderBy(x => x.SortOrder).ToList());
                });

                var loadCheckListsTask = dataService.GetCheckLists(User.Id.ToString()).ContinueWith(task => { CheckLists = task.Result; });

                await Task.WhenAll(loadCheckItemsTask, loadCheckListsTask);

                selectedCheckListId = inspection.CheckListId;
            }
            catch (Exception ex)
            {
                await logger.LogException(ex);
            }
            finally
            {
                ActivityIndicatorVisible = false;
            }
        }

        /// <summary>
        /// The checklist chooser is shown only when there are more than one list. With at least one
        /// list, the last used id is restored and passed to SetupNewInspection.
        /// </summary>
        private async Task LoadCheckLists()
        {
            try
            {
                ActivityIndicatorVisible = true;

                var list = await dataService.GetCheckLists(User.Id.ToString());
                CheckLists = list;

                CheckListSelectionVisible = list != null && list.Count > 1;

                if (list != null && list.Any())
                {
                    var lastId = await settingsService.LoadSettings<Guid>(lastCheckListIdKey);

                    await logger.LogInfo($"Last user List Id: {lastId}");

                    await SetupNewInspection(lastId);
                }
            }
            catch (Exception ex)
            {
                await logger.LogException(ex);
            }
            finally
            {
                ActivityIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Picks the checklist for a new inspection: first the one with the given id, then the only
        /// list if there is exactly one, otherwise the chooser opens. For example, with three lists
        /// and a saved id matching none, the chooser opens, and its callback calls this method
        /// again with a matching id. The id is saved only after the items load.
        /// </summary>
        private async Task SetupNewInspection(Guid checkListId)
        {
            CheckList checkList = CheckLists.Where(ch => ch.Id == checkListId).FirstOrDefault();

            if (checkList == null && CheckLists.Count() == 1)
            {
                checkList = CheckLists.First();
            }

            if (checkList == null)
            {
                CheckListShowCommand.Execute();
                return;
            }

            InspectionText = checkList.Name;
            selectedCheckListId = checkList.Id;

            await LoadCheckList();

            await settingsService.SaveSettings(lastCheckListIdKey, checkList.Id);
        }

        public IMvxInteraction<CheckListSelection> CheckListInteraction => interactionCheckLists;

        /// <summary>
        /// Ignored in edit mode. The selection key is parsed with Guid.Parse, so a key that is not
        /// a Guid makes the callback throw.
        /// </summary>
        public MvxCommand CheckListShowCommand
            => new MvxCommand(async () =>
            {
                if (IsEditMode)
                    return;

                var request = new CheckListSelection(CheckLists)
                {
                    Title =
                        this.translationProvider.GetText("", GetType().Name, "CheckListLookupTitle"),
                    SelectionCallback = async (x) => await SetupNewInspection(Guid.Parse(x.Key)),
                };

                // The interaction is raised on the main thread because the view handles it to show
                // the chooser.
                await this.dispatcher.ExecuteOnMainThreadAsync(() => interactionCheckLists.Raise(request));
            });


        /// <summary>
        /// Replaces CheckItems with the selected checklist's items in SortOrder, which also
        /// refreshes the SWA card through the setter. Failures are logged and leave the previous
        /// items in place.
        /// </summary>
        private async Task LoadCheckList()
        {
            try
            {
                ActivityIndicatorVisible = true;

                CheckItems = (await dataService.GetCheckListItems(selectedCheckListId.ToString())).OrderBy(x => x.SortOrder).ToList();
            }
            catch (Exception ex)
            {
                await logger.LogException(ex);
            }
            finally
            {
                ActivityIndicatorVisible = false;
            }
        }

        #endregion

        #region swa

        /// <summary>
        /// Holds the task of the latest SWA navigation so navigateToSwa can tell whether one is
        /// still running.
        /// </summary>
        public MvxNotifyTask swaCommandWrapper { get; private set; }

        private bool canNavigateToSwa = true; // will be raised to false if swa card is raised. But raised back to true if swa was shown.

        /// <summary>
        /// SetProperty notifies only when the value changes. The explicit RaisePropertyChanged
        /// notifies the view even when the value stays the same.
        /// </summary>
        public void updateSWACard()
        {
            // The card is visible while at least one item is answered Red. A null list hides it.
            SWACardVisible = CheckItems != null
                && CheckItems.Where(chi => chi.Status == CheckItemStatus.Red).FirstOrDefault() != null;
            RaisePropertyChanged(() => SWACardVisible);
        }

        private MvxCommand<bool> showSWACardCommand;
        /// <summary>
        /// Built once and cached, unlike the other commands here, which are rebuilt on every read.
        /// Each execution replaces swaCommandWrapper with a new task.
        /// </summary>
        public IMvxCommand<bool> ShowSWACardCommand
        {
            get
            {
                if (showSWACardCommand == null)
                {
                    showSWACardCommand = new MvxCommand<bool>((x) =>
                    {
                        swaCommandWrapper = MvxNotifyTask.Create(async () => await navigateToSwa(x));
                    });
                }
                return showSWACardCommand;
            }
        }

        /// <summary>
        /// Opens the SWA stop screen only when SWAShownEvent has re-enabled it and no earlier
        /// wrapper task is still running. canNavigateToSwa is cleared before navigating, which
        /// blocks repeats until the event arrives.
        /// </summary>
        private async Task navigateToSwa(bool withHint)
        {
            if (canNavigateToSwa && (swaCommandWrapper == null || (swaCommandWrapper != null && !swaCommandWrapper.IsNotCompleted)))
            {
                canNavigateToSwa = false;
                await navigation.Navigate<SwaStopViewModel, bool>(withHint);
            }
        }

        #endregion swa

        /// <summary>
        /// A Red answer opens a confirm dialog. On yes, the SWA screen opens with the hint only if
        /// no other item is Red, compared by SortOrder, so the first Red answer triggers it. On no,
        /// the item is set back to None and the view is told through ResetQuestionStatus to reset
        /// its display.
        /// </summary>
        public IMvxCommand<CheckListItem> CheckListItemStatusChanged
        {
            get
            {
                return new MvxCommand<CheckListItem>((item) =>
                {
                    if (item.Status == CheckItemStatus.Red)
                    {
                        InvokeOnMainThread(async () =>
                        {
                            if (await navigation.Navigate< ConfirmDialogViewModel, CheckListItem, bool>(item))
                            {
                                // Here when YES choosen in ConfirmDialog

                                if (!CheckItems.Any(x => x.Status == CheckItemStatus.Red && x.SortOrder != item.SortOrder))
                                    ShowSWACardCommand.Execute(true);

                            }
                            else
                            {
                                // The item is looked up by Id in CheckItems, so the reset changes
                                // the entry held in the bound list.
                                CheckListItem checkItem = CheckItems.Where(chi => chi.Id == item.Id).First();
                                if (checkItem != null)
                                {
                                    checkItem.Status = CheckItemStatus.None;
                                    updateSWACard();
                                    ResetQuestionStatus.Raise(true);
                                }
                            }
                        });
                    }
                    // This refreshes the card right away for any status change. For a Red answer
                    // the dialog result can change it again later.
                    updateSWACard();
                });
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
        }

        #region Phone Call Buttons

        /// <summary>
        /// Rebuilt on each read; it passes the chosen CallType to DialNumber.
        /// </summary>
        public IMvxCommand<CallType> CallCommand
        {
            get
            {
                return new MvxCommand<CallType>(who => { DialNumber(who); });
            }
        }


        public string SupervisorPhoneNo
        {
            get => supervisorPhoneNo;
            set => SetProperty(ref supervisorPhoneNo, value);
        }

        public string OiHotLinePhoneNo
        {
            get => oiHotLinePhoneNo;
            set => SetProperty(ref oiHotLinePhoneNo, value);
        }

        public string GlobalVPPhoneNo
        {
            get => globalVPPhoneNo;
            set => SetProperty(ref globalVPPhoneNo, value);
        }

        public string SupervisorText
        {
            get => supervisorText;
            set => SetProperty(ref supervisorText, value);
        }

        public string OiHotLineText
        {
            get => oiHotLineText;
            set => SetProperty(ref oiHotLineText, value);
        }

        public string GlobalVPText
        {
            get => globalVPText;
            set => SetProperty(ref globalVPText, value);
        }

        #endregion Button


        #region Private Methods


        /// <summary>
        /// Fills the labels from translations keyed by this class's name and the numbers from the
        /// user profile, so it needs User loaded first.
        /// </summary>
        private void SetupButtons()
        {
            SupervisorText = GetTranslation(GetType().Name, "CallSupervisorText");
            SupervisorPhoneNo = User.SupervisorPhoneNo;

            OiHotLineText = GetTranslation(GetType().Name, "CallOiHotLineText");
            OiHotLinePhoneNo = User.Settings.HotLineNo;

            GlobalVPText = GetTranslation(GetType().Name, "CallGlobalVPText");
            GlobalVPPhoneNo = User.Settings.GlobalVpNo;

        }

        /// <summary>
        /// Reads the numbers from User again rather than from the bound properties. Each case pairs
        /// a number with its own translated not-available text and PhoneNotFoundInteraction. A
        /// CallType value outside the three cases does nothing.
        /// </summary>
        public void DialNumber(CallType callWho)
        {
            string noAvailableText;
            switch (callWho)
            {
                case CallType.SuperVisor:
                    noAvailableText = GetTranslation(GetType().Name, "Phone1NotAvailableText");
                    DialIfExists(User.SupervisorPhoneNo, noAvailableText, PhoneNotFoundInteraction);
                    break;
                case CallType.GlobalVp:
                    noAvailableText = GetTranslation(GetType().Name, "Phone3NotAvailableText");
                    DialIfExists(User.Settings?.GlobalVpNo, noAvailableText, PhoneNotFoundInteraction);
                    break;
                case CallType.OiHotline:
                    noAvailableText = GetTranslation(GetType().Name, "Phone2NotAvailableText");
                    DialIfExists(User.Settings?.HotLineNo, noAvailableText, PhoneNotFoundInteraction);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Passed to DialIfExists for every call type, so the view can show the not-available
        /// message.
        /// </summary>
        public MvxInteraction<InformationQuestion> PhoneNotFoundInteraction { get; set; } = new MvxInteraction<InformationQuestion>();
    }
}
