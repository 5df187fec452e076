/*
 * Pools scene objects by prefab name. Init loads every prefab under several Resources folders into
 * sourceObj and gives each name an empty stack. Environment and obstacle objects come from those
 * stacks or new instances and are queued in hand-out order; when a queue passes its cap, its
 * oldest 30% go back onto their stacks and are deactivated. Special objects are kept one per name
 * in speUnitDic and reused in place. RecoveryAll returns everything at once, as when a run
 * restarts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    // 存放配置的gameobj
    public static Dictionary<string, GameObject> sourceObj = new Dictionary<string, GameObject>();
    
    // 存放环境路牌障碍物的池
    private static Dictionary<string, Stack<Unit>> pool = new Dictionary<string, Stack<Unit>>();

    // 存放特殊单位的池，特殊单位指非重复单位 比如道具 怪物 层
    public static Dictionary<string, Unit> speUnitDic = new Dictionary<string, Unit>();

    // 远近环境队列
    private static Queue<Unit> QueueENV = new Queue<Unit>();
    // 障碍队列
    private static Queue<Unit> QueueOBS = new Queue<Unit>();
    // 最大容纳环境、障碍物容量
    private static int MaxCapacityENV = 100;
    /// <summary>
    /// Queue caps: passing 100 environment objects or 200 obstacles triggers a batch recovery of
    /// the oldest entries.
    /// </summary>
    private static int MaxCapacityOBS = 200;
    // 回收数量
    private static int RecoveryCountENV = 0;
    private static int RecoveryCountOBJ = 0;
    // 回收比例
    private static float RecoveryRate = 0.3f;
    
    // 存储容器节点，所有生成对象放这儿
    private static Transform container;

    /// <summary>
    /// Makes Init a one-time step; later calls return at once, so sourceObj and pool are filled
    /// only once.
    /// </summary>
    private static bool isInit = false;

    // 初始化预制件，加入游戏池
    public static void Init()
    {
        if (isInit) return;

        isInit = true;

        // Every new instance is parented under the Scene child of Global.GameScene.
        container = Global.GameScene.Find("Scene");

        string envfoldername = "City";
        // 载入城市环境
        GameObject[] CITYOBJList = Resources.LoadAll<GameObject>("Scene/Environments/" + envfoldername);
        // 载入所有floor
        GameObject[] FLOOROBJList = Resources.LoadAll<GameObject>("Scene/Environments/Floor");
        GameObject[] OBSOBJList = Resources.LoadAll<GameObject>("Scene/Environments/Obs");
        // 载入所有怪兽
        GameObject[] MONOBJList = Resources.LoadAll<GameObject>("Scene/Monsters");
        // 载入所有道具
        GameObject[] POWOBJList = Resources.LoadAll<GameObject>("Scene/PowerUps");
        // 载入所有环境道具，路牌道具
        GameObject[] ENVOBJList = Resources.LoadAll<GameObject>("Scene/Props");

        // Names must be unique across all six folders, since Dictionary.Add throws on a repeated
        // key.
        for (int i = 0; i < CITYOBJList.Length; i++)
        {
            sourceObj.Add(CITYOBJList[i].name, CITYOBJList[i]);
        }

        for (int i = 0; i < FLOOROBJList.Length; i++)
        {
            sourceObj.Add(FLOOROBJList[i].name, FLOOROBJList[i]);
        }

        for (int i = 0; i < OBSOBJList.Length; i++)
        {
            sourceObj.Add(OBSOBJList[i].name, OBSOBJList[i]);
        }

        for (int i = 0; i < MONOBJList.Length; i++)
        {
            sourceObj.Add(MONOBJList[i].name, MONOBJList[i]);
        }

        for (int i = 0; i < POWOBJList.Length; i++)
        {
            sourceObj.Add(POWOBJList[i].name, POWOBJList[i]);
        }

        for (int i = 0; i < ENVOBJList.Length; i++)
        {
            sourceObj.Add(ENVOBJList[i].name, ENVOBJList[i]);
        }
        
        // Every loaded name gets a stack, including monsters and power-ups that are fetched
        // through GetSpeObj instead.
        foreach (string str in sourceObj.Keys)
        {
            pool.Add(str, new Stack<Unit>());
        }

        // 回收掉总容量的30%
        RecoveryCountENV = (int)(MaxCapacityENV * RecoveryRate);
        // (int) truncates: 100 * 0.3 gives 30 and 200 * 0.3 gives 60 units per recovery batch.
        RecoveryCountOBJ = (int)(MaxCapacityOBS * RecoveryRate);
    }

    // 获取 环境
    public static GameObject GetEnvObj(string id)
    {
        // An unknown id is logged and gets a new empty GameObject, which is neither queued nor
        // pooled.
        if (!pool.ContainsKey(id)) { Debug.Log("null:" + id); return new GameObject(); }

        // 根据id找到对应的池
        Stack<Unit> stack = pool[id];

        // 池子栈顶有东西，就弹栈
        if (stack.Count > 0)
        {
            // A reused unit is reactivated and reset; a new one skips Reset. Either way it is
            // queued so it can be recovered later.
            Unit unit = stack.Pop();
            unit.gameObject.SetActive(true);
            unit.Reset();
            StoreEnv(unit);
            return unit.gameObject;
        }
        else
        {
            Unit unit = CreatNew(id);
            StoreEnv(unit);
            return unit.gameObject;
        }
    }

    // 获取 障碍
    public static GameObject GetObsObj(string id)
    {
        if (!pool.ContainsKey(id)) { Debug.Log("null:" + id); return new GameObject(); }

        // 根据id找到对应的池
        Stack<Unit> stack = pool[id];

        // 池子栈顶有东西，就弹栈
        if (stack.Count > 0)
        {
            Unit unit = stack.Pop();
            unit.gameObject.SetActive(true);
            unit.Reset();
            // Obstacles go to their own queue, which has the larger cap.
            StoreObs(unit);
            return unit.gameObject;
        }
        else
        {
            Unit unit = CreatNew(id);
            StoreObs(unit);
            return unit.gameObject;
        }
    }

    // 凡是非重复对象都使用这儿的方法来获取 道具 层 怪物 boss Boss显示用的特效
    public static GameObject GetSpeObj(string id)
    {
        // One object per key: asking again for the same key returns the same object, reactivated
        // and reset, not a new copy.
        if (speUnitDic.ContainsKey(id))
        {
            Unit unit = speUnitDic[id].GetComponent<Unit>();
            unit.gameObject.SetActive(true);
            unit.Reset();
            return unit.gameObject;
        }
        else
        {
            // The first request instantiates without Reset; sourceObj[id] throws for a name Init
            // did not load.
            GameObject go = MonoBehaviour.Instantiate<GameObject>(sourceObj[id]);
            go.transform.SetParent(container);
            go.name = sourceObj[id].name;
            Unit unit = go.GetComponent<Unit>();
            speUnitDic.Add(go.name, unit);
            return go;
        }
    }

    // 创建新的对象
    private static Unit CreatNew(string id)
    {
        GameObject gameObject = MonoBehaviour.Instantiate<GameObject>(sourceObj[id]);
        gameObject.transform.SetParent(container);
        // The clone is given the prefab name because recovery finds its stack through unit.name.
        gameObject.name = sourceObj[id].name;

        return gameObject.GetComponent<Unit>();
    }

    // 将环境回收队列进行存储
    private static void StoreEnv(Unit unit)
    {
        QueueENV.Enqueue(unit);
        // Example: the 101st queued unit triggers recovery of the 30 oldest, leaving 71 in the
        // queue.
        if (QueueENV.Count > MaxCapacityENV)
        {
            Debug.Log("RecoveryENV......");
            for (int i = 0; i < RecoveryCountENV; i++)
            {
                RecoveryENV();
            }
        }
    }

    private static void StoreObs(Unit unit)
    {
        QueueOBS.Enqueue(unit);
        if (QueueOBS.Count > MaxCapacityOBS)
        {
            Debug.Log("RecoveryOBS......");
            for (int i = 0; i < RecoveryCountOBJ; i++)
            {
                RecoveryOBS();
            }
        }
    }

    // 回收单个对象
    private static void RecoveryENV()
    {
        Unit unit = QueueENV.Dequeue();
        // Pushed onto the stack for its own name, so the next request for that name reuses it.
        pool[unit.name].Push(unit);

        unit.Recovery();
        unit.gameObject.SetActive(false);
    }

    private static void RecoveryOBS()
    {
        Unit unit = QueueOBS.Dequeue();
        pool[unit.name].Push(unit);

        // Unlike environment units, obstacles are moved back under container when recovered.
        unit.transform.SetParent(container);

        unit.Recovery();
        unit.gameObject.SetActive(false);
    }

    // 回收所有，当失败重来的时候调用
    public static void RecoveryAll()
    {
        Debug.Log("RecoveryAll......");
        // The count is read first because each RecoveryENV dequeues and shrinks the queue.
        int count = QueueENV.Count;
        for (int i = 0; i < count; i++)
        {
            RecoveryENV();
        }

        count = QueueOBS.Count;
        for (int i = 0; i < count; i++)
        {
            RecoveryOBS();
        }


        // Special units are deactivated but stay in speUnitDic, so GetSpeObj reactivates the same
        // objects later.
        foreach (Unit unit in speUnitDic.Values)
        {
            unit.Recovery();
            unit.gameObject.SetActive(false);
        }
    }
}
