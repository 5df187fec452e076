/*
 * Holds global match state: which controller runs the next game and in which mode, the chosen
 * level id, and the x positions of the three lanes. Choosing a level or endless mode points
 * curController at the matching single instance.
 */
using UnityEngine;

// 游戏全局属性：车道、当前关卡、当前控制器
public static class GameAttribute
{
    public enum GameType
    {
        // 无尽模式
        Adventure,
        // 关卡模式
        Pass
    }

    public static GameType gameType;

    // 车道x坐标，顺序同HeroController.Lane：左 中 右
    public static float[] lanePos = { -2.5f, 0, 2.5f };

    public static GameController curController;

    private static int curLevelID;
    public static int CurLevelID { get { return curLevelID; } }

    // 地图选关
    public static void SetCurLevelID(int id)
    {
        // Only pass mode records a level id; endless mode leaves the last one in place.
        curLevelID = id;
        curController = PassController.Instance;
        gameType = GameType.Pass;
    }

    // 无尽模式
    public static void SetClassicController()
    {
        curController = ClassicController.Instance;
        gameType = GameType.Adventure;
    }
}
