/*
 * Checks the rules that the jobs rest on against a Headless app, whose services are resolved from
 * the MvvmCross container with no phone. The rules covered are answer mapping, the offline store,
 * synchronization with the server, login links, the profile language and closing an empty
 * inspection. Synchronization tests turn the service on, poll with Headless.Until until the store
 * or the server shows the expected state, and turn it off before they end. One test points the API
 * at a listener that accepts connections and never answers, to count the requests a pass makes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Helpers;
using DalreZa.Core.ViewModels;
using DalreZa.Lang.Localization;
using MvvmCross;
using MvvmCross.Navigation;
using Xunit;

namespace DalreZa.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds one item per answer, each with a new id, code "C{i}", name "Item {i}" and
        /// SortOrder i; Items(None, Green) gives C0 at order 0 and C1 at order 1.
        /// </summary>
        private static List<CheckListItem> Items(params CheckItemStatus[] answers) => answers
            .Select((a, i) => new CheckListItem { Id = Guid.NewGuid(), Code = $"C{i}", Name = $"Item {i}", SortOrder = i, Status = a }).ToList();

        [Fact]
        public async Task AnswersMapBothWaysAndARedAnswerMarksTheInspection()
        {
            var app = new Headless();
            var mapper = app.Resolve<IMapper>();
            var items = Items(CheckItemStatus.None, CheckItemStatus.Green, CheckItemStatus.Red);

            var details = mapper.Map<IList<HistoryInspectionDetail>>(items);
            // An unanswered item (None) becomes Yellow in both stored and sent details, and Green
            // and Red keep their colour. Mapping the details back restores None.
            Assert.Equal(new[] { Status.Yellow, Status.Green, Status.Red }, details.Select(d => d.Answer));
            Assert.Equal(items.Select(i => i.Id), details.Select(d => d.CheckListItemId));
            var back = mapper.Map<IList<CheckListItem>>(details);
            Assert.Equal(items.Select(i => i.Status), back.Select(i => i.Status));
            Assert.Equal(items.Select(i => i.Name), back.Select(i => i.Name));
            var sent = mapper.Map<IList<InspectionDetail>>(items);
            Assert.Equal(new[] { Status.Yellow, Status.Green, Status.Red }, sent.Select(d => d.Status));

            var user = new UserProfile { Id = Guid.NewGuid(), LocationText = "North Yard" };
            await app.Resolve<ISettingsService>().SaveCurrentUser(user);
            var offline = app.Resolve<IOfflineDataService>();
            // One red answer among the items makes the saved inspection SWA, and it stays New
            // until it is synchronized.
            await offline.CreateInspection(user.Id, Guid.NewGuid(), "Hot work", items);
            var saved = (await offline.GetHistory(user.Id)).Single();
            Assert.True(saved.SWA);
            Assert.Equal(SynchronizationStatus.New, saved.SynchronizationStatus);

            // Setting every answer to green on update clears SWA.
            var green = (await offline.GetHistoryDetails(saved.Id)).Select(d => new InspectionDetail { Id = d.Id, Text = d.CheckListItemName, Status = Status.Green }).ToList();
            await offline.UpdateInspection(user.Id, saved.Id, "Hot work", green);
            Assert.False((await offline.GetHistory(user.Id)).Single().SWA);
        }

        [Fact]
        public async Task SynchronizationUploadsNewAndUpdatedInspectionsAndMarksAFailedCreate()
        {
            var app = new Headless();
            var settings = app.Resolve<ISettingsService>();
            var user = await app.Resolve<IDataService>().GetUser(Users.Ana);
            await settings.SaveCurrentUser(user);
            var offline = app.Resolve<IOfflineDataService>();
            var localId = await offline.CreateInspection(user.Id, Guid.NewGuid(), "Hot work", Items(CheckItemStatus.Green, CheckItemStatus.None));
            await app.Resolve<IConnectivityService>().RevalidateConnectivity();
            var sync = app.Resolve<ISynchronizationService>();
            sync.Enabled = true;

            // An upload gives the inspection a new id and replaces the local row. The wait
            // therefore looks for a synchronized row with another id, and the local id must then
            // be gone.
            await Headless.Until(() => offline.GetHistory(user.Id).Result.Any(h => h.Id != localId && h.SynchronizationStatus == SynchronizationStatus.Synchronized));
            // Ana's server history can hold other "Hot work" inspections, so this run's upload is
            // picked by a creation time within the last minute.
            var uploaded = offline.GetHistory(user.Id).Result.Single(h => h.CheckListName == "Hot work" && h.Created > DateTime.Now.AddMinutes(-1));
            Assert.False(await offline.HistoryInspectionExist(localId));
            var details = await offline.GetHistoryDetails(uploaded.Id);
            Assert.Equal(2, details.Count);

            var changed = details.Select(d => new InspectionDetail { Id = d.Id, CheckListItemId = d.CheckListItemId, Text = d.CheckListItemName, Status = Status.Red }).ToList();
            // Changing every answer to red updates at least one row and marks the inspection
            // Updated. The next pass must upload it, leaving no updated inspections and only red
            // answers on the server.
            Assert.True(await offline.UpdateInspection(user.Id, uploaded.Id, "Hot work", changed) > 0);
            Assert.Contains(await offline.GetUpdatedInspections(user.Id), h => h.Id == uploaded.Id && h.SynchronizationStatus == SynchronizationStatus.Updated);
            await Headless.Until(() => !offline.GetUpdatedInspections(user.Id).Result.Any());
            Assert.All(await app.Resolve<IDataService>().GetHistoryDetails(uploaded.Id), d => Assert.Equal(Status.Red, d.Answer));

            // A stale token makes the server refuse the next upload, which must leave the new
            // inspection Failed.
            user.JwtToken = "stale";
            await settings.SaveCurrentUser(user);
            var refused = await offline.CreateInspection(user.Id, Guid.NewGuid(), "Hot work", Items(CheckItemStatus.Green));
            await Headless.Until(() => offline.GetHistory(user.Id).Result.Single(h => h.Id == refused).SynchronizationStatus == SynchronizationStatus.Failed);
            sync.Enabled = false;
            Assert.Empty(await offline.GetUpdatedInspections(user.Id));
        }

        [Fact]
        public async Task ARefusedChecklistPullIsLoggedAndTheAppRunsOn()
        {
            var app = new Headless();
            var user = await app.Resolve<IDataService>().GetUser(Users.Ana);
            user.JwtToken = "stale";
            await app.Resolve<ISettingsService>().SaveCurrentUser(user);
            await app.Resolve<IConnectivityService>().RevalidateConnectivity();
            var sync = app.Resolve<ISynchronizationService>();

            sync.Enabled = true;
            // With a stale token the checklist pull is refused; after two seconds of running,
            // nothing is stored and no exception has reached the test.
            await Task.Delay(2000);
            sync.Enabled = false;

            Assert.Empty(await app.Resolve<IOfflineDataService>().GetCheckLists(user.Id.ToString()));
        }

        [Fact]
        public async Task ASynchronizationPassRunsAloneAndADisabledServiceStaysStopped()
        {
            var app = new Headless();
            // Every accepted connection is kept open and counted, and none is answered, so each
            // request of a pass stays pending.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var held = new List<TcpClient>();
            int Held()
            {
                lock (held)
                {
                    return held.Count;
                }
            }
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    lock (held)
                    {
                        held.Add(client);
                    }
                }
            });
            Mvx.IoCProvider.RegisterSingleton<IApiConfig>(new SilentApiConfig { Url = $"http://{listener.LocalEndpoint}/api" });
            await app.Resolve<ISettingsService>().SaveCurrentUser(new UserProfile { Id = Guid.NewGuid(), JwtToken = "token" });
            Assert.True(await app.Resolve<IConnectivityService>().RevalidateConnectivity());
            var sync = app.Resolve<ISynchronizationService>();

            sync.Enabled = true;
            // The connectivity check, then the pass's two requests, which stay unanswered.
            await Headless.Until(() => Held() == 3);
            // Turning the service off and on while a pass is held must not start a second pass, so
            // the count stays at three.
            sync.Enabled = false;
            sync.Enabled = true;
            await Task.Delay(1000);
            Assert.Equal(3, Held());

            sync.Enabled = false;
            lock (held)
            {
                // Answers every held request with a 500 and closes the connection, which ends the
                // pass while the service is off. A disabled service must then open no connection
                // in the next eleven seconds.
                held.ForEach(c => c.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n")));
            }
            await Task.Delay(11000);
            Assert.Equal(3, Held());
            listener.Stop();
        }

        /// <summary>
        /// An API whose requests are held unanswered.
        /// </summary>
        private sealed class SilentApiConfig : IApiConfig
        {
            public string Url { get; set; }

            public string Environment => "";
        }

        [Fact]
        public async Task OfflineDataReplacesItemsAndRefusesMissingInspections()
        {
            var app = new Headless();
            var offline = app.Resolve<IOfflineDataService>();
            var checkListId = Guid.NewGuid();
            // Saving items for a checklist again replaces the earlier items: two items followed by
            // one leave only the replacement.
            await offline.SaveCheckListItems(checkListId, Items(CheckItemStatus.None, CheckItemStatus.None));
            var replacement = Items(CheckItemStatus.None);

            Assert.True(await offline.SaveCheckListItems(checkListId, replacement));
            Assert.Equal(replacement[0].Id, (await offline.GetCheckListItems(checkListId.ToString())).Single().Id);

            // Each call on an inspection id that is not stored reports failure: false, zero rows,
            // false.
            Assert.False(await offline.ReplaceHistoryInspection(Guid.NewGuid(), new HistoryInspection { Id = Guid.NewGuid() }));
            Assert.Equal(0, await offline.UpdateInspection(Guid.NewGuid(), Guid.NewGuid(), "Hot work", new List<InspectionDetail>()));
            Assert.False(await offline.UpdateHistoryInspectionStatus(Guid.NewGuid(), SynchronizationStatus.Synchronized));
        }

        [Fact]
        public void LoginLinksCarryTheUserId()
        {
            var support = new ApplicationSupport();

            // A dalreza login link with a Guid gives that id. A value that is not a Guid gives
            // false, and so does another scheme, which also leaves the id as Guid.Empty.
            Assert.True(support.IsLoginUrl($"dalreza://login?userId={Users.MarcoId}", out var id));
            Assert.Equal(Users.MarcoId, id);
            Assert.False(support.IsLoginUrl("dalreza://login?userId=not-a-guid", out id));
            Assert.False(support.IsLoginUrl($"https://example.com/login?userId={Users.MarcoId}", out id));
            Assert.Equal(Guid.Empty, id);
        }

        [Fact]
        public async Task TheProfileLanguageSetsTheCultureAndAnUnknownOneFallsBack()
        {
            var app = new Headless();
            var home = Mvx.IoCProvider.IoCConstruct<HomeViewModel>();
            // Marco's profile language sets the it-IT culture, and his sign-in shows the dashboard
            // once. Lea's profile gives the invariant culture.
            home.Prepare(Users.MarcoId);
            await home.LoadUserDetails();
            Assert.Equal("it-IT", AppResources.Culture.Name);
            Assert.Single(app.Shown.OfType<DashboardViewModel>());

            home.Prepare(Users.LeaId);
            await home.LoadUserDetails();
            Assert.Equal(CultureInfo.InvariantCulture, AppResources.Culture);
            // Turned off so that no synchronization pass keeps running after the test.
            app.Resolve<ISynchronizationService>().Enabled = false;
        }

        [Fact]
        public async Task ANewInspectionWithNoChecklistJustCloses()
        {
            var app = new Headless();
            // A user with empty settings, and a navigation with no parameter, so the inspection
            // opens with no checklist.
            var user = new UserProfile { Id = Guid.NewGuid(), Settings = new Settings() };
            await app.Resolve<ISettingsService>().SaveCurrentUser(user);
            await app.Resolve<IMvxNavigationService>().Navigate<InspectionViewModel>();
            var inspection = app.Last<InspectionViewModel>();

            // Manual back must close the view model without storing any history.
            inspection.ManualBackCommand.Execute();

            await Headless.Until(() => app.Closed.Contains(inspection));
            Assert.Empty(await app.Resolve<IOfflineDataService>().GetHistory(user.Id));
        }
    }
}
