namespace RenneVan
{
    // One value per audio bank (AudioController.m_BankName of a bank prefab).
    public enum AudioBankID
    {
        NONE = 0,
        Global,
        Nurture,
        Landscaping,
        Music,
    }
}
