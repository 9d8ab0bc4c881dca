// Stand-in for MvvmCross localization and its ResxLocalization plugin.
using System.Globalization;
using System.Resources;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    public interface IMvxLocalizedTextSourceOwner
    {
        IMvxLanguageBinder LocalizedTextSource { get; }
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string namespaceName;
        private readonly string typeName;

        public MvxLanguageBinder(string namespaceName, string typeName)
        {
            this.namespaceName = namespaceName;
            this.typeName = typeName;
        }

        public string GetText(string entryKey) => Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText(namespaceName, typeName, entryKey);
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    public class MvxResxTextProvider : MvvmCross.Localization.IMvxTextProvider
    {
        private readonly ResourceManager resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }

        /// <summary>
        /// The resource key is TypeKey.Name; the namespace key is not used.
        /// </summary>
        public string GetText(string namespaceKey, string typeKey, string name)
        {
            return resourceManager.GetString(typeKey + "." + name, CultureInfo.CurrentUICulture);
        }
    }
}
