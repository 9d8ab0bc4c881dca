using System;

namespace DalreZa.Core.Helpers
{
    public static class SWADateConverter
    {
        /// <summary>
        /// The date label without the time of day, e.g. "14 Dec 2026".
        /// </summary>
        public static string NoTime(DateTime date)
        {
            return date.ToString("d MMM yyyy");
        }
    }
}
