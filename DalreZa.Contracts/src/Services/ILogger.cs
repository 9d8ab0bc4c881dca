/*
 * Asynchronous logging of exceptions and info messages, optionally tagged with an event name and
 * carrying either text or key-value data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface ILogger
    {
        Task LogException(Exception ex);

        Task LogInfo(string message);

        Task LogInfo(string eventName, string message);

        Task LogInfo(string eventName, Dictionary<string, string> logData);
    }
}
