/*
 * Forwards localized-string lookups to StringManager, keyed by this class's type. Each id pairs
 * with the fallback text s; one overload also takes a StringList.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultLanguageSkinKit;

internal abstract class LanguageSkinStrings : StringManager
{
    static public string Get(int id, string s)
    {
        return StringManager.Get(typeof(LanguageSkinStrings), id, s);
    }
    static public string Get(StringList langs, int id, string s)
    {
        return StringManager.Get(langs, typeof(LanguageSkinStrings), id, s);
    }
    static public string GetSL(int id, string s)
    {
        return StringManager.GetSL(typeof(LanguageSkinStrings), id, s);
    }
}
