public class LevelStatus
{
    /// <summary>
    /// A sentinel larger than any real grade, so a comparison of lower-is-better treats an ungraded
    /// level as worst.
    /// </summary>
    public const int NO_GRADE = 10000;

    public static string[] gradeNames = new string[] { "S", "A", "B", "C" };

    /// <summary>
    /// 达到一下等级的耗时比例需要
    /// </summary>
    public static float[] ratioReq = new float[] { 0.0f, 0.6f, 0.8f };

    /// <summary>
    /// 达成某级的系数
    /// </summary>
    public static float[] gradeAwardPortion = new float[] { 1.0f, 0.75f, 0.5f, 0.25f };
    public static string[] gradeSpriteNames = new string[] { "areamap_ui_4", "areamap_ui_3", "areamap_ui_2", "areamap_ui_1" };

    /// <summary>
    /// Returns 0 (S) to 3 (C) from how far duration overruns superDuration. Example: super 50,
    /// duration 85 gives ratio 0.7, which passes 0.0 and 0.6 and fails 0.8, so grade 2 (B).
    /// </summary>
    public static int getGrade(int duration,int superDuration)
    {
        // A superDuration of 0 divides by zero.
        float ratio = (float)(duration - superDuration) / (float)superDuration;
        int i = 0;
        // Any finish at or under superDuration gives ratio <= 0, which is grade 0.
        for (; i < ratioReq.Length && ratio >ratioReq[i];i++ )
        {
        }

        return i;
    }

    public bool isPassed;
    public int grade = NO_GRADE;
    public int bestGameDuration;
    public int winCount;
    public int loseCount;
}
