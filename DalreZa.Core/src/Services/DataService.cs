/*
 * Every call goes through Send, which builds the URL from config.Url plus a path and attaches the
 * saved user's bearer token unless told not to. It sends any body as JSON and reads the reply with
 * Newtonsoft.Json. The read methods let failures other than not-found reach their callers, while
 * CreateInspection and UpdateInspection log them and return a sentinel value. The only shared
 * state is the static HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Events;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;

namespace DalreZa.Core.Services
{
    /// <summary>
    /// Client of the back-end API at IApiConfig.Url. Requests carry the current user's token; a
    /// refused token publishes UserLoginRequired, and an unknown user or inspection reads as null,
    /// Guid.Empty or a failed count.
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// One client serves all instances and requests, and it has no base address, so Send always
        /// passes an absolute URL.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private readonly ILogger logger;
        private readonly IApiConfig config;
        private readonly IMvxMessenger messenger;
        private readonly ISettingsService settingsService;

        public DataService(ILogger logger, IApiConfig config, IMvxMessenger messenger, ISettingsService settingsService)
        {
            this.logger = logger;
            this.config = config;
            this.messenger = messenger;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Unlike the two user lookups below, this lookup sends the saved token; an unknown email
        /// yields Guid.Empty.
        /// </summary>
        public Task<Guid> GetUserIdAsync(string emailAddress)
            => Send<Guid>(HttpMethod.Get, $"users/id?email={Uri.EscapeDataString(emailAddress)}");

        /// <summary>
        /// Sent with no Authorization header, so no saved user is read.
        /// </summary>
        public Task<UserProfile> GetUserUsingId(string id)
            => Send<UserProfile>(HttpMethod.Get, $"users/{id}", authorize: false);

        public Task<UserProfile> GetUser(string emailAddress)
            => Send<UserProfile>(HttpMethod.Get, $"users/by-email/{Uri.EscapeDataString(emailAddress)}", authorize: false);

        public Task<IList<CheckList>> GetCheckLists(string userId)
            => Send<IList<CheckList>>(HttpMethod.Get, $"users/{userId}/checklists");

        public Task<IList<CheckListItem>> GetCheckListItems(string checkListId)
            => Send<IList<CheckListItem>>(HttpMethod.Get, $"checklists/{checkListId}/items");

        public async Task<Guid> CreateInspection(Guid userId, Guid checkListId, string checkListName, IList<CheckListItem> checkListItems)
        {
            try
            {
                // The anonymous object's property names become the JSON field names: userId,
                // checkListId, checkListName and items.
                return await Send<Guid>(HttpMethod.Post, "inspections", new { userId, checkListId, checkListName, items = checkListItems });
            }
            catch (Exception exception)
            {
                // A 401, a server error or a network failure all end here as Guid.Empty, and a 404
                // also gives Guid.Empty, but without a log entry.
                await logger.LogException(exception);
                return Guid.Empty;
            }
        }

        public async Task<int> UpdateInspection(Guid userId, Guid inspectionId, string checkListName, IList<InspectionDetail> inspectionDetails)
        {
            try
            {
                // Reading int? lets a 404 or a JSON null reply become -1 instead of 0.
                return await Send<int?>(HttpMethod.Put, $"inspections/{inspectionId}", new { userId, checkListName, details = inspectionDetails }) ?? -1;
            }
            catch (Exception exception)
            {
                await logger.LogException(exception);
                return -1;
            }
        }

        /// <summary>
        /// Cancelling tokenSource makes the call throw OperationCanceledException to the caller,
        /// because nothing here catches it.
        /// </summary>
        public Task<IList<HistoryInspection>> GetHistory(Guid userId, CancellationTokenSource tokenSource = null)
            => Send<IList<HistoryInspection>>(HttpMethod.Get, $"users/{userId}/inspections", cancellation: tokenSource);

        public Task<IList<HistoryInspectionDetail>> GetHistoryDetails(Guid inspectionId, CancellationTokenSource tokenSource = null)
            => Send<IList<HistoryInspectionDetail>>(HttpMethod.Get, $"inspections/{inspectionId}/details", cancellation: tokenSource);

        /// <summary>
        /// Not found gives the default of T; any other failure throws.
        /// </summary>
        private async Task<T> Send<T>(HttpMethod method, string path, object body = null, bool authorize = true, CancellationTokenSource cancellation = null)
        {
            using var request = new HttpRequestMessage(method, $"{config.Url}/{path}");
            if (authorize)
            {
                // The user is read for each request, so a newly saved or deleted user counts from
                // the next call; with no user the token part is empty.
                var user = await settingsService.GetCurrentUser();
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", user?.JwtToken ?? string.Empty);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            using var response = await client.SendAsync(request, cancellation?.Token ?? CancellationToken.None);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Publishing does not stop the request, because EnsureSuccessStatusCode below
                // still throws for the 401.
                messenger.Publish(new UserLoginRequired(this));
            }
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // default is null for lists, profiles and int?, and Guid.Empty for Guid.
                return default;
            }
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
