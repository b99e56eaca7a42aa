namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The UI language, stored as an int in the LanguageSetting setting.
    /// </summary>
    public enum LanguageEnum
    {
        Auto,
        English,
        German
    }
}
