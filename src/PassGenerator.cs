/*
 * Lays out a level's track while the hero runs. Build parses the level file into obstacle records
 * and the scene's environment file into props, then starts Generator. Each frame, Generator
 * compares the hero's tile to curIndex and, while fewer than 10 tiles lie ahead, places one
 * 10-unit floor tile plus a slice of props and obstacles. Props repeat in rounds shifted 210
 * units, one round per 21 tiles, while each obstacle is placed once. Reset and Stop halt the
 * coroutine and recover pooled objects; Reset then restarts from tile 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region 障碍结构
/// <summary>
/// One obstacle from the level file: prefab name, lane index into GameAttribute.lanePos, Z and Y
/// position, and Y rotation in degrees.
/// </summary>
public struct Obs
{
    public string name;
    public int lane;
    public float posZ;
    public float posY;
    public int angle;

    public Obs(string _name, int _lane, float _posZ, float _posY, int _angle)
    {
        name = _name;
        lane = _lane;
        posZ = _posZ;
        posY = _posY;
        angle = _angle;
    }
}
#endregion

#region 环境结构
public struct Floor
{
    public string name;
    public int angle;

    public Floor(string _name, int _angle)
    {
        name = _name;
        angle = _angle;
    }
}
/// <summary>
/// One environment prop: prefab name, X and Z within its round, and Y rotation in degrees.
/// </summary>
public struct Env
{
    public string name;
    public float x;
    public float z;
    public int angle;

    public Env(string _name, float _X, float _Z, int _angle)
    {
        name = _name;
        x = _X;
        z = _Z;
        angle = _angle;
    }
}
#endregion

public class PassGenerator
{

    #region 单例
    private static PassGenerator instance;
    public static PassGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PassGenerator();
            }
            return instance;
        }
    }
    #endregion

    #region 生成控制

    /// <summary>
    /// 场景是否初始化
    /// </summary>
    private bool isInit;
    /// <summary>
    /// 单片大小
    /// </summary>
    private float meshSize = 10f;
    /// <summary>
    /// 半个单片大小
    /// </summary>
    private float halfSize = 5f;
    /// <summary>
    /// 当前生成到第几格地砖
    /// </summary>
    private int curIndex = 0;

    #region 生成障碍
    /// <summary>
    /// 判断距离当前回收点少于几个时开始生成
    /// </summary>
    private int checkDis = 10;
    /// <summary>
    /// 障碍列表
    /// </summary>
    private List<Obs> obsList = new List<Obs>();
    /// <summary>
    /// 障碍生成片段数
    /// </summary>
    private int obsFragmentNum;
    /// <summary>
    /// 当前障碍生成到第几个
    /// </summary>
    private int curObsIndex = 0;
    /// <summary>
    /// Set once every obstacle has been placed; ObstaclesGenerator then returns at once.
    /// </summary>
    private bool obsIsOver = false;

    #endregion

    #region 生成环境

    /// <summary>
    /// 场景类型标号
    /// </summary>
    int sceneTypeID;

    /// <summary>
    ///往后面再添加环境
    /// </summary>
    bool canGeneratorEnv = true;

    /// <summary>
    ///环境文件内的环境数量
    /// </summary>
    int resNum;
    /// <summary>
    /// 每轮环境的Z轴偏移
    /// </summary>
    int curplus = 0;
    /// <summary>
    /// 环境生成片段数
    /// </summary>
    int evnFragmentNum;
    /// <summary>
    /// 环境控制：每轮循环中，当前生成到第几个环境
    /// </summary>
    int evnIndex = 0;
    /// <summary>
    /// 环境：轮次数
    /// </summary>
    int round = 0;
    /// <summary>
    /// 环境列表
    /// </summary>
    private List<Env> commonEnvList = new List<Env>();
    #endregion

    #endregion

    /// <summary>
    /// 解析关卡数据
    /// </summary>
    /// <param name="fileID">关卡文件ID</param>
    /// <param name="envID">场景ID</param>
    private string LevelParse(int fileID, int envID)
    {
        Debug.Log("fileID:" + fileID);
        TextAsset textFile = Resources.Load<TextAsset>("Levels/level_" + fileID);
        // The level JSON needs obstacles, type, length and boss; each obstacle is a
        // "name&lane&z&y&angle" string.
        Hashtable table = MiniJSON.jsonDecode(textFile.text) as Hashtable;
        ArrayList objList = table["obstacles"] as ArrayList;

        byte type = byte.Parse(table["type"].ToString());

        int length = int.Parse(table["length"].ToString());
        int boss = int.Parse(table["boss"].ToString());

        // Scene files are numbered from 1: scene type 0 reads env_100 and uses floor_100 and
        // floor_101.
        sceneTypeID = envID + 1;
        obsList.Clear();
        for (int i = 0; i < objList.Count; i++)
        {
            string[] strs = objList[i].ToString().Split('&');
            // strs[0]：障碍名，strs[1]：车道，strs[2]：Z坐标，strs[3]：Y坐标，strs[4]：角度
            obsList.Add(new Obs(strs[0], int.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]), int.Parse(strs[4])));
        }
        // 关卡生成障碍片段数
        obsFragmentNum = obsList.Count / length + 1;

        TextAsset EnvStr = Resources.Load<TextAsset>("Scene/Environments/Env/env_" + sceneTypeID + "00");
        ArrayList resList = MiniJSON.jsonDecode(EnvStr.text) as ArrayList;

        // 环境生成片段数量
        resNum = resList.Count;
        // A tenth of the props go down per tile: 210 props give 21 per tile, so one round takes 10
        // tiles; fewer than 10 props give 0 and none are placed.
        evnFragmentNum = resNum / 10;

        commonEnvList.Clear();
        for (int i = 0; i < resList.Count; i++)
        {
            string[] strs = resList[i].ToString().Split('&');
            commonEnvList.Add(new Env(strs[0], float.Parse(strs[1]), float.Parse(strs[2]), int.Parse(strs[3])));
        }

        Debug.Log("obsList:" + obsList.Count + " fragmentNum:" + obsFragmentNum + " commonEnvList:" + resNum + " fragmentEnv:" + evnFragmentNum);

        // Returned as "length&boss" for PassController to split.
        return length + "&" + boss;
    }

    public string Build(Level level)
    {
        // 初始化对象池
        ObjectPool.Init();
        // 关卡解析
        string retStr = LevelParse(level.fileID, level.sceneType);

        //初始化地图
        Environment.Instance.BuildEnvironment(level.sceneType);

        // Counters restart so placement begins at tile 0, prop round 0 and the first obstacle.
        curIndex = curObsIndex = evnIndex = curplus = round = 0;
        obsIsOver = false;
        canGeneratorEnv = true;
        CoroutineRunner.StartGameRunner(Generator());
        return retStr;
    }
    
    public void Reset()
    {
        // Stops the game coroutine, recovers all pooled objects and restarts generation from tile
        // 0, keeping the parsed lists.
        CoroutineRunner.StopGameRunner();
        ObjectPool.RecoveryAll();

        curIndex = curObsIndex = evnIndex = curplus = round = 0;
        obsIsOver = false;
        canGeneratorEnv = true;
        CoroutineRunner.StartGameRunner(Generator());
    }
    
    public void Stop()
    {
        CoroutineRunner.StopGameRunner();
        ObjectPool.RecoveryAll();
    }

    private IEnumerator Generator()
    {
        while (true)
        {
            // One pass per frame, so at most one tile is placed per frame. heroIndex rounds the
            // hero's Z to the nearest tile: at z 14.9, (14.9 + 5) / 10 = 1.99 gives tile 1.
            yield return 1;

            // 地面生成
            int heroIndex = (int)((HeroAgent.heroPos.z + halfSize) / meshSize);

            //障碍 环境生成    
            if (curIndex - heroIndex < checkDis)
            {
                //生成环境
                EnvGenerator();
                //生成障碍
                ObstaclesGenerator();

                curIndex++;

                // After curIndex reaches 20, 41 and so on, prop placement is reopened: one round
                // per 21 tiles.
                if ((curIndex + 1) % 21 == 0)
                {
                    Debug.Log("new stage:" + heroIndex);
                    canGeneratorEnv = true;
                }
            }
        }
    }

    //环境生成器
    private void EnvGenerator()
    {
        float evnPosZ = curIndex * meshSize;
        GameObject go = null;
        // Tiles 20, 41 and so on use the x01 floor variant; all others use x00.
        if ((curIndex + 1) % 21 == 0)
        {
            go = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "01");
        }
        else
        {
            go = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "00");
        }
        go.transform.localPosition = new Vector3(0, 0, evnPosZ);

        // Props are placed only while a round is open; finishing a round closes it until Generator
        // reopens it.
        if (!canGeneratorEnv) return;

        for (int i = 0; i < evnFragmentNum; i++)
        {
            Env env = commonEnvList[evnIndex];
            go = ObjectPool.GetEnvObj(env.name);
            // Each finished round adds 210 to prop Z, the length of 21 tiles of 10 units.
            go.transform.localPosition = new Vector3(env.x, 0, env.z + curplus);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, env.angle, 0));
            evnIndex++;
            // 一轮环境放完，下一轮往后偏移
            if (evnIndex >= resNum)
            {
                curplus += 210;
                round++;
                evnIndex = 0;
                canGeneratorEnv = false;
            }
        }
    }
 
    // 障碍生成
    private void ObstaclesGenerator()
    {
        // 障碍如果已经放完了，就不需要生成了
        if (obsIsOver) return;
        // Example: 45 obstacles with length 30 give obsFragmentNum 45 / 30 + 1 = 2, so 2 go down
        // per tile and all are placed by tile 23.
        for (int i = curObsIndex, n = Mathf.Min(curObsIndex + obsFragmentNum, obsList.Count); i < n; i++)
        {
            Obs o = obsList[i];
            GameObject go = ObjectPool.GetObsObj(o.name);
            // Obstacles use world position; lane picks X from GameAttribute.lanePos.
            go.transform.position = new Vector3(GameAttribute.lanePos[o.lane], o.posY, o.posZ);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, o.angle, 0));
        }
        curObsIndex += obsFragmentNum;

        // 如果当前障碍放置数到达总长度，则障碍已经放完了
        if (curObsIndex >= obsList.Count)
        {
            obsIsOver = true;
        }
    }

}
