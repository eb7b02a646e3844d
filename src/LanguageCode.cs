// The game's languages; each name is the name of its text file in Resources/Localization.
public enum LanguageCode
{
    EN,
    FR,
    DE,
    ES,
    IT,
    PT,
    JA,
}
