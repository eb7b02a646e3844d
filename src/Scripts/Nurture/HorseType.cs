// The four horses, in the order of HorseDatas.m_Items and of the sounds chr_horse01..04.
public enum HorseType
{
    /// <summary>
    /// The values also index m_HorseUnlockLevel and build the LocID names id_Horse_00 to
    /// id_Horse_03.
    /// </summary>
    Jumper,
    Bella,
    Sparky,
    Lucy,
}
