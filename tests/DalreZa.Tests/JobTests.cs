using System;
using System.IO;
using System.Linq;
using System.Net.Http;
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
            File.WriteAllText(Path.Combine(data, "securestorage.json"), "{}");

            var phone = new Phone(null, data);

            Assert.Contains("== HomeActivity ==", phone.Screen);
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
            Assert.Contains("authenticating TextView \"Authenticating using AD...\"", new Phone(null).Screen);

            var unknown = new Phone("nobody@example.com");
            Assert.Contains("== HomeActivity ==", unknown.Screen);
            Assert.Contains("authenticating TextView \"Authenticating using AD...\" (gone)", unknown.Screen);

            Environment.SetEnvironmentVariable("DALREZA_API_URL", "http://127.0.0.1:9/api");
            try
            {
                Assert.Contains("authenticating TextView \"No internet connection\"", new Phone(Users.Ana).Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALREZA_API_URL", Api.Shared.Url);
            }
        }

        [Fact]
        public void Job3_StoredUserGoesStraightToTheDashboard()
        {
            var first = new Phone(Users.Marco);
            first.WaitFor("== DashboardActivity ==");
            first.Do("quit");

            var phone = new Phone(null, first.Data);

            Assert.Contains("== DashboardActivity ==", phone.Screen);
            Assert.Contains("doCheckStatusButton TextView \"Do your first check\"", phone.Screen);
            Assert.DoesNotContain("AAD.SignIn", phone.Output);
        }

        [Fact]
        public void Job4_LoginLinkReplacesTheStoredUser()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitFor("== DashboardActivity ==");

            phone.Do($"open dalreza://login?userId={Users.MarcoId}");

            phone.WaitFor("== DashboardActivity ==");
            var preferences = File.ReadAllText(Path.Combine(phone.Data, "shared_prefs.json"));
            Assert.Contains(Users.Marco, preferences);
            Assert.DoesNotContain(Users.Ana, preferences);
        }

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
            Assert.Contains("historyImage ImageView (gone)", screen);

            Assert.Contains("historyImage ImageView\n", phone.Do("network off"));
            Assert.Contains("historyImage ImageView (gone)", phone.Do("network on"));
            Assert.Contains("[device] the app is closed", phone.Do("back"));
        }

        [Fact]
        public async Task Job6_SynchronizationPullsCheckListsAndHistory()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitFor("== DashboardActivity ==");
            phone.WaitForCheckLists();
            Assert.Equal(2, phone.Query("DalreZa.db", "select count(*) from CheckLists"));

            await Api.Shared.PostInspection(Users.Ana, "Hot work");
            var restarted = new Phone(null, phone.Data);

            restarted.WaitFor("history_checklist \"Hot work\"");
        }

        [Fact]
        public async Task Job7_NewInspectionWithARedAnswerIsSavedAndUploaded()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitFor("== DashboardActivity ==");
            phone.WaitForCheckLists();

            Assert.Contains("2. Hot work", phone.Do("tap doCheckStatus"));
            Assert.Contains("text_view_check_list_header TextView \"Working at height\"", phone.Do("choose 1"));
            Assert.Contains("check_item_answer \"Green\"", phone.Do("tap button_green 1"));
            Assert.Contains("right_column TextView \"CONFIRM\"", phone.Do("tap button_red 2"));
            Assert.Contains("STOP UNSAFE WORK", phone.Do("tap right_column"));
            Assert.Contains("text_view_supervisor_number TextView \"+1 555 0101\"", phone.Do("tap text_view_cant_stop"));
            Assert.Contains("[phone] dialling +1 555 0101", phone.Do("tap image_view_supervisor_call"));
            Assert.Contains("image_view_swa_card ImageView\n", phone.Do("back"));
            Assert.Contains("Stop the work now", phone.Do("tap text_view_stop_button"));
            Assert.Contains("history_not_synchronized", phone.Do("tap text_view_done_ok"));

            phone.WaitFor("history_not_synchronized", false);
            var history = await Api.Shared.Send(Users.Ana, HttpMethod.Get, "users/{id}/inspections");
            Assert.Contains(history, i => (bool)i["SWA"] && (string)i["CheckListName"] == "Working at height");
        }

        [Fact]
        public void Job7_ChecklistIsRememberedAndAFailedSaveOffersTryAgainOrHome()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitFor("== DashboardActivity ==");
            phone.WaitForCheckLists();
            phone.Do("tap doCheckStatus");
            phone.Do("choose 2");
            phone.Do("tap text_view_stop_button");
            phone.Do("tap text_view_done_ok");

            Assert.Contains("text_view_check_list_header TextView \"Hot work\"", phone.Do("tap doCheckStatus"));
            phone.Query("DalreZa.db", "drop table HistoryInspectionDetails");
            Assert.Contains("custom_dialog_text TextView \"The inspection could not be saved.\"", phone.Do("tap text_view_stop_button"));
            Assert.Contains("custom_dialog_ok TextView \"Try again\"", phone.Do("tap custom_dialog_ok"));
            Assert.Contains("== DashboardActivity ==", phone.Do("tap custom_dialog_cancel"));
        }

        [Fact]
        public void Job7_MissingNumberOffersThePhoneBook()
        {
            var phone = new Phone(Users.Marco);
            phone.WaitFor("== DashboardActivity ==");
            phone.WaitForCheckLists();
            phone.Do("tap doCheckStatus");
            phone.Do("choose 1");
            phone.Do("tap button_red 1");
            phone.Do("tap right_column");
            phone.Do("tap text_view_cant_stop");

            Assert.Contains("text_view_oi_title TextView \"No supervisor number is available.\"", phone.Do("tap image_view_supervisor_call"));
            Assert.Contains("[phone] the contacts picker opens", phone.Do("tap text_view_oi_yes"));
        }

        [Fact]
        public async Task Job8_EditAPastInspection()
        {
            var id = await Api.Shared.PostInspection(Users.Lea, "Hot work");
            var phone = new Phone(Users.Lea);
            phone.WaitFor("1. history_checklist \"Hot work\"");

            Assert.Contains("1. check_item_name \"Permit signed\" | check_item_answer \"Green\"", phone.Do("item 1"));
            Assert.DoesNotContain("history_not_synchronized", phone.Do("tap text_view_stop_button"));

            phone.Do("item 1");
            phone.Do("tap button_green 2");
            Assert.Contains("1. history_checklist \"Hot work\"", phone.Do("tap text_view_stop_button"));
            phone.WaitFor("history_not_synchronized");
            phone.WaitFor("history_not_synchronized", false);
            var details = await Api.Shared.Send(Users.Lea, HttpMethod.Get, $"inspections/{id}/details");
            Assert.Equal(new[] { "Green", "Green" }, details.OrderBy(d => (int)d["SortOrder"]).Select(d => (string)d["Answer"]));
        }

        [Fact]
        public void Job10_ARefusedRequestSendsTheScreenHome()
        {
            var phone = new Phone(Users.Ana);
            phone.WaitFor("== DashboardActivity ==");
            phone.WaitForCheckLists();
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["users"].First(u => (string)u["email"] == Users.Ana).Remove();
            var seedFile = Path.Combine(phone.Data, "seed.json");
            File.WriteAllText(seedFile, seed.ToString());

            using (var restarted = new Api(seedFile))
            {
                phone.Do("tap doCheckStatus");
                phone.Do("choose 1");
                phone.Do("tap text_view_stop_button");
                phone.Do("tap text_view_done_ok");

                phone.WaitFor("== HomeActivity ==");
            }
            Environment.SetEnvironmentVariable("DALREZA_API_URL", Api.Shared.Url);
        }

        [Fact]
        public void Job11_LoggingGoesToAppCenterAndTheVersionIsRecorded()
        {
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
            Assert.Equal(1, phone.Query("CheckStatVersion.db", "select count(*) from VersionInfo where Version = '1.0.0'"));
        }
    }
}
