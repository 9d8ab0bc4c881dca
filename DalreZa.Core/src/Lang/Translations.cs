using System.Resources;

namespace DalreZa.Lang
{
    /// <summary>
    /// The view models' texts, keyed TypeKey.Name (e.g. General.OK).
    /// </summary>
    public static class Translations
    {
        public static ResourceManager All { get; } = new ResourceManager("DalreZa.Lang.Translations", typeof(Translations).Assembly);
    }
}
