/*
 * Exposes an Enabled switch and events for changed or newly loaded inspection history, and
 * declares the delegates for those events and the online-status event.
 */
using DalreZa.Contracts.Models;

namespace DalreZa.Contracts.Services
{
    public interface ISynchronizationService
    {
        bool Enabled { get; set; }

        event InspectionHistoryDataChangedEventHandler InspectionHistoryDataChanged;

        event NewInspectionHistoryLoadedEventHandler NewInspectionHistoryLoaded;
    }

    public delegate void OnlineStatusChangedEventHandler(object sender, OnlineStatusChangedEventArgs e);

    public delegate void InspectionHistoryDataChangedEventHandler(object sender);

    /// <summary>
    /// Because isNew is optional, an invoker may omit it, and the handler then gets false.
    /// </summary>
    public delegate void NewInspectionHistoryLoadedEventHandler(object sender, HistoryInspection inspection, bool isNew = false);
}
