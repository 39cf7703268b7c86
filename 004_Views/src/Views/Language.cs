/*
 * Interface languages, with Default as zero ahead of four named languages.
 */
namespace Views
{
    public enum Language
    {
        Default = 0,
        English,
        Nederlands,
        Deutsch,
        Francais
    }
}
