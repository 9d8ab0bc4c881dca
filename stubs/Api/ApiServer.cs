// Stand-in for the back-end inspections API: the routes that the app's DataService calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DalreZa.Contracts.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace DalreZa.Api
{
    public static class ApiServer
    {
        private class Seed
        {
            public List<UserProfile> Users { get; set; }

            public List<SeedCheckList> CheckLists { get; set; }
        }

        private class SeedCheckList : CheckList
        {
            public List<CheckListItem> Items { get; set; }
        }

        private class InspectionRequest
        {
            public Guid UserId { get; set; }

            public Guid CheckListId { get; set; }

            public string CheckListName { get; set; }

            public List<CheckListItem> Items { get; set; }

            public List<InspectionDetail> Details { get; set; }
        }

        /// <summary>
        /// Builds the server; args are --urls and an optional seed file (default: seed.json).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var seedPath = args.FirstOrDefault(a => a.EndsWith(".json")) ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            var seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
            var tokens = new Dictionary<string, Guid>();
            var inspections = new List<HistoryInspection>();
            var gate = new object();

            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.ClearProviders();
            var app = builder.Build();

            IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }), "application/json");

            IResult Profile(UserProfile user)
            {
                if (user == null)
                {
                    return Results.NotFound();
                }
                var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sub = user.Id, email = user.Email, name = user.Name, exp = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() })));
                user.JwtToken = $"eyJhbGciOiJIUzI1NiJ9.{payload}.{Convert.ToHexString(RandomNumberGenerator.GetBytes(16))}";
                lock (gate)
                {
                    tokens[user.JwtToken] = user.Id;
                }
                return Json(user);
            }

            async Task<T> Body<T>(HttpRequest request)
            {
                using var reader = new StreamReader(request.Body);
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }

            Status Answer(CheckItemStatus status) => status == CheckItemStatus.Green ? Status.Green : status == CheckItemStatus.Red ? Status.Red : Status.Yellow;

            // Every route but the profile look-ups needs a token that this server issued.
            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value ?? string.Empty;
                var header = context.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ") ? header.Substring(7) : string.Empty;
                bool known;
                lock (gate)
                {
                    known = tokens.ContainsKey(token);
                }
                if (!known && !path.StartsWith("/api/users/by-email/") && !(path.StartsWith("/api/users/") && Guid.TryParse(path.Substring(11), out _)))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                await next();
            });

            app.MapGet("/api/users/by-email/{email}", (string email) => Profile(seed.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase))));
            app.MapGet("/api/users/{id:guid}", (Guid id) => Profile(seed.Users.FirstOrDefault(u => u.Id == id)));
            app.MapGet("/api/users/id", (string email) => seed.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)) is UserProfile user ? Json(user.Id) : Results.NotFound());
            app.MapGet("/api/users/{id:guid}/checklists", (Guid id) => seed.Users.Any(u => u.Id == id) ? Json(seed.CheckLists.Select(c => new CheckList { Id = c.Id, Name = c.Name })) : Results.NotFound());
            app.MapGet("/api/checklists/{id:guid}/items", (Guid id) => seed.CheckLists.FirstOrDefault(c => c.Id == id) is SeedCheckList list ? Json(list.Items.Select(i => new CheckListItem { Id = i.Id, CheckListId = id, Code = i.Code, Name = i.Name, SortOrder = i.SortOrder })) : Results.NotFound());

            app.MapPost("/api/inspections", async (HttpRequest request) =>
            {
                var body = await Body<InspectionRequest>(request);
                var user = seed.Users.FirstOrDefault(u => u.Id == body.UserId);
                if (user == null)
                {
                    return Results.NotFound();
                }
                var created = DateTime.UtcNow;
                var inspection = new HistoryInspection
                {
                    Id = Guid.NewGuid(),
                    UserId = user.Id,
                    Created = created,
                    CheckListId = body.CheckListId,
                    CheckListName = body.CheckListName,
                    LocationName = user.LocationText,
                    SWA = body.Items.Any(i => i.Status == CheckItemStatus.Red),
                    SynchronizationStatus = SynchronizationStatus.Synchronized,
                };
                inspection.Details = body.Items.Select(i => new HistoryInspectionDetail
                {
                    Id = Guid.NewGuid(),
                    HistoryInspectionId = inspection.Id,
                    Created = created,
                    SortOrder = i.SortOrder,
                    CheckListItemId = i.Id,
                    Code = i.Code,
                    CheckListItemName = i.Name,
                    Answer = Answer(i.Status),
                }).ToList();
                lock (gate)
                {
                    inspections.Add(inspection);
                }
                return Json(inspection.Id);
            });

            app.MapPut("/api/inspections/{id:guid}", async (Guid id, HttpRequest request) =>
            {
                var body = await Body<InspectionRequest>(request);
                lock (gate)
                {
                    var inspection = inspections.FirstOrDefault(i => i.Id == id);
                    if (inspection == null)
                    {
                        return Results.NotFound();
                    }
                    inspection.CheckListName = body.CheckListName;
                    var count = 0;
                    foreach (var detail in inspection.Details)
                    {
                        var updated = body.Details.FirstOrDefault(d => d.Id == detail.Id);
                        if (updated != null && (updated.Status != detail.Answer || updated.Text != detail.CheckListItemName))
                        {
                            detail.Answer = updated.Status;
                            detail.CheckListItemName = updated.Text;
                            count++;
                        }
                    }
                    inspection.SWA = inspection.Details.Any(d => d.Answer == Status.Red);
                    return Json(count);
                }
            });

            app.MapGet("/api/users/{id:guid}/inspections", (Guid id) =>
            {
                lock (gate)
                {
                    return Json(inspections.Where(i => i.UserId == id).Select(i => new HistoryInspection
                    {
                        Id = i.Id, UserId = i.UserId, Created = i.Created, SWA = i.SWA, CheckListId = i.CheckListId,
                        CheckListName = i.CheckListName, LocationName = i.LocationName, SynchronizationStatus = i.SynchronizationStatus,
                    }).ToList());
                }
            });

            app.MapGet("/api/inspections/{id:guid}/details", (Guid id) =>
            {
                lock (gate)
                {
                    return inspections.FirstOrDefault(i => i.Id == id) is HistoryInspection inspection ? Json(inspection.Details.Select(d => new HistoryInspectionDetail
                    {
                        Id = d.Id, HistoryInspectionId = d.HistoryInspectionId, Created = d.Created, SortOrder = d.SortOrder,
                        CheckListItemId = d.CheckListItemId, Code = d.Code, CheckListItemName = d.CheckListItemName, Answer = d.Answer,
                    }).ToList()) : Results.NotFound();
                }
            });

            return app;
        }
    }
}
