/*
 * Loads tutorial guides and their steps from the bundled Guide JSON and tracks which guides are
 * finished. Init parses every guide into guideList, then overlays finish flags from a saved string
 * with one '0' or '1' character per guide, in list order. SetGuideFinsh rewrites that whole string
 * after marking a guide. Guides are looked up by list position. The three open checks compare
 * DataLevel's target level against fixed thresholds, so they follow DataLevel's progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class DataGuide
{
    static List<Guide> guideList = new List<Guide>();
    public static List<Guide> GuideList { get { return guideList; } }

    public static bool upSysIsOpen
    {
        get
        {
            // With TargetLevID 2, only upSysIsOpen is true; upgradeSysIsOpen needs 3 and
            // achvSysIsOpen needs 4.
            return DataLevel.TargetLevID > 1 ? true : false;
        }
    }
    public static bool upgradeSysIsOpen
    {
        get
        {
            return DataLevel.TargetLevID > 2 ? true : false;
        }
    }
    public static bool achvSysIsOpen
    {
        get
        {
            return DataLevel.TargetLevID > 3 ? true : false;
        }
    }

    public static void Init()
    {
        string jsonstr = DataHelper.ReadFile("Guide");
        ArrayList list = (ArrayList)MiniJSON.jsonDecode(jsonstr);

        for (int i = 0; i < list.Count; i++)
        {
            Guide guide = new Guide();
            Hashtable hGuide = (Hashtable)list[i];

            guide.id = (byte)int.Parse(hGuide["id"].ToString());
            guide.guideName = hGuide["guideName"].ToString();
            guide.finish = false;

            ArrayList guideSteps = (ArrayList)hGuide["steps"];
            guide.steps = new Step[guideSteps.Count];
            for (int j = 0; j < guideSteps.Count; j++)
            {
                Hashtable step = (Hashtable)guideSteps[j];
                guide.steps[j] = new Step();
                guide.steps[j].headIconID = int.Parse(step["headIconID"].ToString());
                guide.steps[j].dialog = step["dialog"].ToString();
                guide.steps[j].btnPath = step["btnPath"].ToString();
                // Any non-zero integer counts as true, not only 1.
                guide.steps[j].hasFuc = int.Parse(step["hasFuc"].ToString()) == 0 ? false : true;
                guide.steps[j].isDisplay = int.Parse(step["isDisplay"].ToString()) == 0 ? false : true;
         
                // Positions are stored as an "x,y" pair of integers, so "120,-40" becomes (120,
                // -40, 0).
                string[] pos = step["dialogPos"].ToString().Split(',');
                guide.steps[j].dialogPos = new Vector3(int.Parse(pos[0]), int.Parse(pos[1]), 0);
                pos = step["handOffset"].ToString().Split(',');
                guide.steps[j].handOffset = new Vector3(int.Parse(pos[0]), int.Parse(pos[1]), 0);

                guide.steps[j].delay = float.Parse(step["delay"].ToString());
                guide.steps[j].bgAlpha = float.Parse(step["bgAlpha"].ToString());
            }
            guideList.Add(guide);
        }

        Debug.Log("DataGuide init()...");
        string localDataStr = DataHelper.LoadString("localDataGuide", string.Empty);
        if (!string.IsNullOrEmpty(localDataStr))
        {
            char[] arr = localDataStr.ToCharArray();
            Debug.Log("localDataStr:" + localDataStr);
            for (int i = 0; i < arr.Length; i++)
            {
                // Characters other than '1' read as unfinished, and characters past the number of
                // loaded guides are ignored.
                bool value = arr[i].Equals('1') ? true : false;
                if (i < guideList.Count)
                {
                    guideList[i].finish = value;
                }
            }
        }
    }

    public static Guide GetGuideById(int id)
    {
        // The id is a list position, not the parsed Guide.id field; an id at or past the count
        // logs a message and returns null.
        if (id < guideList.Count)
        {
            return guideList[id];   
        }
        Debug.Log("指引不存在");
        return null;
    }

    public static void SetGuideFinsh(Guide guide)
    {
        guide.finish = true;

        System.Text.StringBuilder sb = new System.Text.StringBuilder(64);
        for (int i = 0; i < guideList.Count;i++)
        {
            // Three guides with only the middle one finished are saved as "010".
            sb.Append(guideList[i].finish ? 1 : 0);
        }
        DataHelper.Save("localDataGuide", sb.ToString());
    }

    public static bool GetGuideFinish(int id)
    {
        // Reads a separate per-id key, "Guide_" plus the id, not the flags kept in guideList.
        return DataHelper.LoadInt("Guide_" + id, 0) == 0 ? false : true;
    }

}

[System.Serializable]
public class Guide
{
    public byte id;
    public string guideName;
    public bool finish;

    public Step[] steps;
}

[System.Serializable]
public class Step
{
    public int headIconID;
    public string dialog;
    public string btnPath = "null";
    public bool hasFuc;
    public bool isDisplay;
    public Vector3 dialogPos;
    public Vector3 handOffset;
    public float bgAlpha;
    public float delay;
}
