/// <summary>
/// Static class holding a single achievement ID string constant.
/// </summary>
public static class GPGSIds
{
    public const string achievement_temp_achievement = "ACHIEVEMENT_ID_PLACEHOLDER";
}
