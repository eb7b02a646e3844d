// The tutorial steps (parsed from the step names in the tutorial data); ALL stands for every step.
public enum TutorialId
{
    /// <summary>
    /// Saves store these by name, so renaming a member loses its completion in existing saves.
    /// </summary>
    HORSE_SELECTION,
    GROOM_MENU,
    STYLE_MENU,
    COLORATION_MENU,
    FEED_MENU,
    LEVEL_UP,
    MOVE_CAMERA,
    EDIT_OBJECTS,
    FOOD_READY,
    RACE_READY,
    /// <summary>
    /// ALL may have no data entry of its own; UnlockAll also marks it complete.
    /// </summary>
    ALL,
}
