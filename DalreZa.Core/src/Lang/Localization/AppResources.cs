/*
 * Strongly typed text lookups: each static property asks one shared ResourceManager for the string
 * whose key equals the property's name, in the Culture set on the class. Nothing is cached here,
 * so a change to Culture shows on the next read of any property.
 */
using System.Globalization;
using System.Resources;

namespace DalreZa.Lang.Localization
{
    /// <summary>
    /// The Android views' texts, in the culture that the user's profile sets.
    /// </summary>
    public class AppResources
    {
        /// <summary>
        /// Looks for resources embedded in this class's assembly under that base name; if none
        /// exist there, the first lookup throws MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("DalreZa.Lang.Localization.AppResources", typeof(AppResources).Assembly);

        /// <summary>
        /// Null makes ResourceManager use the thread's CurrentUICulture; a culture with no entry
        /// for a key falls back to its parent and then to the neutral resources.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Like every property below, this returns null when no resource in the fallback chain has
        /// the key.
        /// </summary>
        public static string BACK => ResourceManager.GetString("BACK", Culture);

        public static string CONFIRM => ResourceManager.GetString("CONFIRM", Culture);

        public static string CONFIRM_HEADER => ResourceManager.GetString("CONFIRM_HEADER", Culture);

        public static string DANGEROUS_SITUATION => ResourceManager.GetString("DANGEROUS_SITUATION", Culture);

        public static string PENALISED_TEXT => ResourceManager.GetString("PENALISED_TEXT", Culture);

        public static string COMPLETION_TEXT => ResourceManager.GetString("COMPLETION_TEXT", Culture);

        public static string STOP_UNSAFE_WORK => ResourceManager.GetString("STOP_UNSAFE_WORK", Culture);

        public static string PELSARA_AUTHORIZATION_CARD => ResourceManager.GetString("PELSARA_AUTHORIZATION_CARD", Culture);

        public static string DO_NOT_PROCEED => ResourceManager.GetString("DO_NOT_PROCEED", Culture);

        public static string CONTACT_SUPERVISOR => ResourceManager.GetString("CONTACT_SUPERVISOR", Culture);

        public static string VIEW_CONTACT => ResourceManager.GetString("VIEW_CONTACT", Culture);

        public static string CONTACTS => ResourceManager.GetString("CONTACTS", Culture);

        public static string DISCUSS_SOLUTIONS => ResourceManager.GetString("DISCUSS_SOLUTIONS", Culture);

        public static string COMPANY_CONTACT => ResourceManager.GetString("COMPANY_CONTACT", Culture);

        public static string SUPERVISOR => ResourceManager.GetString("SUPERVISOR", Culture);

        public static string VICE_PRESIDENT_OPERATIONAL_INTEGRITY => ResourceManager.GetString("VICE_PRESIDENT_OPERATIONAL_INTEGRITY", Culture);

        public static string HOTLINE_TEXT => ResourceManager.GetString("HOTLINE_TEXT", Culture);

        public static string VIEW_FRONT => ResourceManager.GetString("VIEW_FRONT", Culture);

        public static string THANK_YOU => ResourceManager.GetString("THANK_YOU", Culture);

        public static string STOP_WORK_NOW => ResourceManager.GetString("STOP_WORK_NOW", Culture);
    }
}
