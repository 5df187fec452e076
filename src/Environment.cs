/*
 * Drives the scene backdrop: a sky that trails the main camera, per-level sky and building
 * textures, and the menu scene with its hero models. Instance is set only in Start, so it is null
 * until Start has run. The menu fades into the map with DOTween, and Reset brings it back.
 */
using UnityEngine;
using DG.Tweening;

public class Environment : MonoBehaviour
{
    static Environment instance = null;
    public static Environment Instance
    {
        get
        {
            return instance;
        }
    }

    public Texture[] skyBGTex;
    public Texture[] buildTex;
    public Material buildMat;

    Transform sky;

    Material skyBG;
    GameObject skyObj;

    GameObject menuScene;
    MeshRenderer menuBG;
    GameObject[] mechs;
    bool isFollowCam = true;
    public int folllowZ = 70;
    public int farZ = 70;
    public int nearZ = 50;
    // Use this for initialization
    void Start()
    {
        instance = GetComponent<Environment>();
        sky = transform.Find("Sky");

        skyBG = sky.Find("skyBG").GetComponent<Renderer>().material;

        skyObj = sky.Find("skyBG").gameObject;

        menuScene = transform.Find("MenuScene").gameObject;
        menuBG = menuScene.transform.Find("menuBG/BG").GetComponent<MeshRenderer>();
        // Assumes the modelMech children are named hero_0 up to hero_(count-1). A gap makes Find
        // return null, and reading gameObject then throws.
        mechs = new GameObject[menuScene.transform.Find("modelMech").childCount];
        for (int i = 0; i < mechs.Length; i++)
        {
            mechs[i] = menuScene.transform.Find("modelMech/hero_" + i).gameObject;
        }
        float x = (float)Screen.width / Screen.height;

        // Widens the menu background to match the aspect ratio. At 1920x1080, x is about 1.78 and
        // the X scale is about 3.2.
        menuScene.transform.Find("menuBG").transform.localScale = new Vector3(x * 1.8f, 1, 1);
    }
	 void LateUpdate() {
        if (isFollowCam)
        {
            // Running in LateUpdate keeps the sky folllowZ units ahead of the camera after this
            // frame's movement.
            sky.position = new Vector3(0, 0, Camera.main.transform.position.z + folllowZ);
        }
    }

    public void BuildEnvironment(int sceneType)
    {
        skyBG.mainTexture = skyBGTex[sceneType];
        // Scene type 2 uses the second building texture and every other type uses the first.
        // sceneType also indexes skyBGTex, so it must be in range.
        if (sceneType == 2)
        {
            buildMat.mainTexture = buildTex[1];
        }
        else
        {
            buildMat.mainTexture = buildTex[0];
        }
        skyObj.SetActive(true);
    }


    public void SwichToMenu()
    {
        menuScene.SetActive(true); 
        skyObj.SetActive(false);
        HeroAgent.SelectRandomHero();
    }

    public void ShowMech(int id)
    {
        for (int i = 0; i < mechs.Length; i++)
        {
            mechs[i].SetActive(false);
        }
        mechs[id].SetActive(true);
    }

    public void FadeToMap()
    {
        mechs[HeroAgent.ID].SetActive(false);
        HeroAgent.MoveForward();
        menuBG.transform.DOScale(new Vector2(50, 50), .5f).SetDelay(.3f);
        // The fade runs from 0.5 s to 1 s, after which Hide deactivates the menu scene. The
        // scale-up runs from 0.3 s to 0.8 s.
        menuBG.material.DOFade(0, .5f).SetDelay(.5f).OnComplete(Hide);
    }
    public void Hide()
    {
        menuScene.SetActive(false);
    }

    public void ShowDefault()
    {
        HeroAgent.SelectRandomHero();
    }
    public void Reset()
    {
        menuScene.SetActive(true);
        menuBG.transform.DOScale(new Vector2(10, 10), .5f);
        menuBG.material.DOFade(1, .5f);
        HeroAgent.SelectCurHero();
    }
    public void SetFollow()
    {
        isFollowCam = true;
    }
    public void Clear()
    {
        isFollowCam = false;
    }
}
