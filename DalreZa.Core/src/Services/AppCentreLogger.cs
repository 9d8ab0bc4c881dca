/*
 * Sends app log messages and exceptions to App Center analytics and crash reporting, and reformats
 * JSON text for display. Start registers the Analytics and Crashes services with App Center and is
 * meant to run before anything is logged. The two string overloads of LogInfo put the message into
 * a dictionary under the key "Data" and pass it to the dictionary overload. That overload, like
 * LogException, does its tracking call inside Task.Run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DalreZa.Contracts.Services;

namespace DalreZa.Core.Services
{
    public class AppCentreLogger : ILogger
    {
        public static void Start()
        {
            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET",
                typeof(Analytics),
                typeof(Crashes));
        }

        public Task LogInfo(string message)
        {
            return LogInfo("Info", new Dictionary<string, string> { { "Data", message } });
        }

        public Task LogInfo(string eventName, string message)
        {
            return LogInfo(eventName, new Dictionary<string, string> { { "Data", message } });
        }

        public Task LogInfo(string eventName, Dictionary<string, string> logData)         
        {
            // Task.Run keeps the tracking call off the caller's thread, and awaiting the returned
            // task waits only until TrackEvent has returned.
            return Task.Run(() => Analytics.TrackEvent(eventName, logData));
        }

        public Task LogException(Exception ex)
        {
            return Task.Run(() => Crashes.TrackError(ex));
        }

        /// <summary>
        /// Example: the input "{\"a\":1}" comes back on several lines with the property indented.
        /// Input that fails to parse comes back exactly as given, whatever exception the parse
        /// raised.
        /// </summary>
        public string Prettify(string json)
        {
            try
            {
                // Parse the json to a JToken, then convert it back to a string with Formatting as Indented.
                return JToken.Parse(json)
                            .ToString(Formatting.Indented);
            }
            catch (JsonReaderException)
            {
                // Not a valid JSON: return the input unchanged.
                return json;
            }
            catch (Exception)
            {
                // There may be some other errors in parsing.
                return json;
            }
        }
    }
}
