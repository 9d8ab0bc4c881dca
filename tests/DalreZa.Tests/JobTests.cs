/*
 * End-to-end checks of the app's jobs, each run on a simulated phone that is started with a user's
 * email, or null, and optionally an existing data folder. The phone is then driven by text
 * commands, and the tests check its printed screen, the files in its data folder and its
 * databases. On screen each view is a line of name, type and text, and hidden views have "(gone)"
 * after them. Api.Shared is a server that tests seed with inspections. The DALREZA_API_URL
 * environment variable points the app at a server, so tests that move it put it back to
 * Api.Shared.Url.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalreZa.Tests
{
    /// <summary>
    /// The jobs of the app, each tried on the device as a user would.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job1_StartShowsHomeWithVersionAndClearsSecureStorageOnFirstLaunch()
        {
            var data = Phone.NewFolder();
            Directory.CreateDirectory(data);
            // A secure storage file that exists before the first launch in this folder; the launch
            // is expected to delete it.
            File.WriteAllText(Path.Combine(data, "securestorage.json"), "{}");

            var phone = new Phone(null, data);

            Assert.Contains("== HomeActivity ==", phone.Screen);
            // The version label's text ends in a space, and the expected text keeps that space.
            Assert.Contains("activityIndicator TextView \"v1.0.0 \"", phone.Screen);
            Assert.False(File.Exists(Path.Combine(data, "securestorage.json")));
            Assert.Equal(0, phone.Query("DalreZa.db", "select count(*) from HistoryInspections"));
        }

        [Fact]
        public void Job2_SignInWithAzureAdOpensTheDashboard()
        {
            var phone = new Phone(Users.Ana);

            phone.WaitFor("== DashboardActivity ==");
            Assert.Contains(Users.Ana, File.ReadAllText(Path.Combine(phone.Data, "shared_prefs.json")));
        }

        [Fact]
        public void Job2_CancelledSignInUnknownUserOrOfflineLeaveHome()
        {
            // With no user, sign-in never finishes. The indicator line ends right after its text,
            // with no "(gone)", so the indicator stays visible.
            new Phone(null).WaitFor("authenticating TextView \"Authenticating using AD...\"\n");

            var unknown = new Phone("nobody@example.com");
            // An email that the server does not know hides the indicator and leaves the home
            // screen up.
            Assert.Contains("== HomeActivity ==", unknown.WaitFor("authenticating TextView \"Authenticating using AD...\" (gone)"));

            // Port 9 on loopback normally has no listener, so the app's connection is refused at
            // once.
            Environment.SetEnvironmentVariable("DALREZA_API_URL", "http://127.0.0.1:9/api");
            // This listener is started but never accepts, and its backlog of 0 is taken by the
            // queued client, so the app's request gets no reply. This case must end in the same
            // message as the refused port.
            using var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start(0);
            using var queued = new TcpClient();
            queued.Connect((IPEndPoint)silent.LocalEndpoint);
            try
            {
                new Phone(Users.Ana).WaitFor("authenticating TextView \"No internet connection\"");
                Environment.SetEnvironmentVariable("DALREZA_API_URL", $"http://{silent.LocalEndpoint}/api");
                new Phone(Users.Ana).WaitFor("authenticating TextView \"No internet connection\"");
            }
            finally
            {
                // Runs even when a wait fails, because later phones in the run read this variable
                // to reach the shared server.
                Environment.SetEnvironmentVariable("DALREZA_API_URL", Api.Shared.Url);
            }
        }

        /// <summary>
        /// The first phone signs Marco in and quits. A second phone on the same folder, given no
        /// user, must reach the dashboard from the stored user alone, with no AAD.SignIn in its
        /// output and the first-check label, since Marco has no history.
        /// </summary>
        [Fact]
        public void Job3_StoredUserGoesStraightToTheDashboard()
        {
            var first = new Phone(Users.Marco);
            first.WaitFor("== DashboardActivity ==");
            first.Do("quit");

            var phone = new Phone(null, first.Data);

            Assert.Contains("doCheckStatusButton TextView \"Do your first check\"", phone.WaitFor("== DashboardActivity =="));
            Assert.DoesNotContain("AAD.SignIn", phone.Output);
        }

        [Fact]
        public void Job4_LoginLinkReplacesTheStoredUser()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitForCheckLists();

            phone.Do($"open dalreza://login?userId={Users.MarcoId}");

            var preferences = string.Empty;
            // Reads the stored preferences up to 30 times, with a phone wait of 1 between reads,
            // until Marco's email shows; after 30 misses the assertions below report the failure.
            for (var i = 0; i < 30 && !preferences.Contains(Users.Marco); i++)
            {
                preferences = File.ReadAllText(Path.Combine(phone.Data, "shared_prefs.json"));
                phone.Do("wait 1");
            }
            phone.WaitFor("== DashboardActivity ==");
            Assert.Contains(Users.Marco, preferences);
            Assert.DoesNotContain(Users.Ana, preferences);
        }

        /// <summary>
        /// Two inspections are posted for Lea in this order, so "Hot work", the later one, must be
        /// listed first.
        /// </summary>
        [Fact]
        public async Task Job5_DashboardListsHistoryNewestFirstFollowsTheNetworkAndBackLeaves()
        {
            await Api.Shared.PostInspection(Users.Lea, "Working at height");
            await Api.Shared.PostInspection(Users.Lea, "Hot work");
            var phone = new Phone(Users.Lea);

            phone.WaitFor("2. history_checklist");
            var screen = phone.Do("wait 2");
            Assert.Contains("1. history_checklist \"Hot work\"", screen);
            Assert.Contains("2. history_checklist \"Working at height\"", screen);
            Assert.Contains("doCheckStatusButton TextView \"Check status\"", screen);
            // The history image stays hidden while the network is on.
            Assert.Contains("historyImage ImageView (gone)", screen);

            // Turning the network off shows the image: the expected line ends right after the
            // type, with no "(gone)".
            phone.Expect("network off", "historyImage ImageView\n");
            phone.Expect("network on", "historyImage ImageView (gone)");
            // Back on the dashboard closes the app.
            Assert.Contains("[device] the app is closed", phone.Do("back"));
        }

        [Fact]
        public async Task Job6_SynchronizationPullsCheckListsAndHistory()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitForCheckLists();
            // The first synchronization stores the server's two checklists.
            Assert.Equal(2, phone.Query("DalreZa.db", "select count(*) from CheckLists"));

            // This is posted after the first phone has synchronized, so only the restarted phone
            // on the same folder can have pulled it.
            await Api.Shared.PostInspection(Users.Ana, "Hot work");
            var restarted = new Phone(null, phone.Data);

            restarted.WaitFor("history_checklist \"Hot work\"");
        }

        [Fact]
        public async Task Job7_NewInspectionWithARedAnswerIsSavedAndUploaded()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitForCheckLists();

            // Opens the first checklist and answers item 1 green and item 2 red. The red answer
            // brings up the confirm column that leads to the stop-work steps.
            Assert.Contains("text_view_check_list_header TextView \"Working at height\"", phone.StartInspection(1));
            phone.Expect("tap button_green 1", "check_item_answer \"Green\"");
            phone.Expect("tap button_red 2", "right_column TextView \"CONFIRM\"");
            phone.Expect("tap right_column", "STOP UNSAFE WORK");
            // Choosing that the work can't be stopped shows the supervisor's number, and tapping
            // call dials it.
            phone.Expect("tap text_view_cant_stop", "text_view_supervisor_number TextView \"+1 555 0101\"");
            Assert.Contains("[phone] dialling +1 555 0101", phone.Do("tap image_view_supervisor_call"));
            phone.Expect("back", "image_view_swa_card ImageView\n");
            phone.Expect("tap text_view_stop_button", "Stop the work now");
            phone.Expect("tap text_view_done_ok", "history_not_synchronized");

            // With false, WaitFor waits for the not-synchronized marker to go. After that the
            // server must hold the inspection with SWA set.
            phone.WaitFor("history_not_synchronized", false);
            var history = await Api.Shared.Send(Users.Ana, HttpMethod.Get, "users/{id}/inspections");
            Assert.Contains(history, i => (bool)i["SWA"] && (string)i["CheckListName"] == "Working at height");
        }

        [Fact]
        public void Job7_ChecklistIsRememberedAndAFailedSaveOffersTryAgainOrHome()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitForCheckLists();
            Assert.Contains("text_view_check_list_header TextView \"Hot work\"", phone.StartInspection(2));
            phone.Expect("tap text_view_stop_button", "text_view_done_ok");
            phone.Expect("tap text_view_done_ok", "== DashboardActivity ==");

            // Finishing "Hot work" made it the remembered checklist, so check status reopens it.
            phone.Expect("tap doCheckStatus", "text_view_check_list_header TextView \"Hot work\"");
            // Dropping the details table makes the next save fail and brings up the error dialog.
            // OK then keeps the dialog up as Try again, and cancel goes back to the dashboard.
            phone.Query("DalreZa.db", "drop table HistoryInspectionDetails");
            phone.Expect("tap text_view_stop_button", "custom_dialog_text TextView \"The inspection could not be saved.\"");
            phone.Expect("tap custom_dialog_ok", "custom_dialog_ok TextView \"Try again\"");
            phone.Expect("tap custom_dialog_cancel", "== DashboardActivity ==");
        }

        [Fact]
        public void Job7_MissingNumberOffersThePhoneBook()
        {
            var phone = new Phone(Users.Marco);
            phone.WaitForCheckLists();
            phone.StartInspection(1);
            phone.Expect("tap button_red 1", "right_column");
            phone.Expect("tap right_column", "text_view_cant_stop");
            phone.Expect("tap text_view_cant_stop", "image_view_supervisor_call");

            // Marco has no supervisor number, so the call offers the phone book instead of
            // dialling.
            phone.Expect("tap image_view_supervisor_call", "text_view_oi_title TextView \"No supervisor number is available.\"");
            Assert.Contains("[phone] the contacts picker opens", phone.Do("tap text_view_oi_yes"));
        }

        [Fact]
        public async Task Job8_EditAPastInspection()
        {
            // The server id is kept so that the details can be read back after the edit.
            var id = await Api.Shared.PostInspection(Users.Lea, "Hot work");
            var phone = new Phone(Users.Lea);
            phone.WaitFor("1. history_checklist \"Hot work\"");

            phone.Expect("item 1", "1. check_item_name \"Permit signed\" | check_item_answer \"Green\"");
            // Saving an opened inspection without a change returns to the dashboard with no
            // not-synchronized marker.
            Assert.DoesNotContain("history_not_synchronized", phone.Expect("tap text_view_stop_button", "== DashboardActivity =="));

            phone.Expect("item 1", "button_green");
            // Answering item 2 green is a change, so the save is marked and then uploaded; the
            // server's details, ordered by SortOrder, must both be Green.
            phone.Expect("tap button_green 2", "2. check_item_name \"Fire watch present\" | check_item_answer \"Green\"");
            phone.Expect("tap text_view_stop_button", "1. history_checklist \"Hot work\"");
            phone.WaitFor("history_not_synchronized");
            phone.WaitFor("history_not_synchronized", false);
            var details = await Api.Shared.Send(Users.Lea, HttpMethod.Get, $"inspections/{id}/details");
            Assert.Equal(new[] { "Green", "Green" }, details.OrderBy(d => (int)d["SortOrder"]).Select(d => (string)d["Answer"]));
        }

        [Fact]
        public void Job10_ARefusedRequestSendsTheScreenHome()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitForCheckLists();
            // A copy of the seed without Ana, written to this phone's folder, starts a server that
            // no longer knows her. The upload after this save is then refused, and the screen must
            // go home.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["users"].First(u => (string)u["email"] == Users.Ana).Remove();
            var seedFile = Path.Combine(phone.Data, "seed.json");
            File.WriteAllText(seedFile, seed.ToString());

            using (var restarted = new Api(seedFile))
            {
                phone.StartInspection(1);
                phone.Expect("tap text_view_stop_button", "text_view_done_ok");
                phone.Do("tap text_view_done_ok");

                phone.WaitFor("== HomeActivity ==");
            }
            // Points the app back at the shared server once the server without Ana is disposed.
            Environment.SetEnvironmentVariable("DALREZA_API_URL", Api.Shared.Url);
        }

        [Fact]
        public void Job11_LoggingGoesToAppCenterAndTheVersionIsRecorded()
        {
            // Captures Console.Error while the app starts, because the analytics lines are checked
            // there, and restores it in finally even when the wait fails.
            var errors = new StringWriter();
            var standardError = Console.Error;
            Console.SetError(errors);
            Phone phone;
            try
            {
                phone = new Phone(Users.Ana);
                phone.WaitFor("== DashboardActivity ==");
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Contains("[analytics] Info {Data=AAD.SignIn called}", errors.ToString());
            // After the launch, the version database holds exactly one row for 1.0.0.
            Assert.Equal(1, phone.Query("CheckStatVersion.db", "select count(*) from VersionInfo where Version = '1.0.0'"));
        }
    }
}
