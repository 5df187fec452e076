/*
 * From level 4 on, a crossing sends one pooled car across the road once the hero comes within 60
 * units. It picks a random car and a random side, then tweens the car linearly along x at the
 * crossing's z over carSpeed seconds. Reset re-arms it for the next pass.
 */
using UnityEngine;
using DG.Tweening;

public class CrossRoad : Unit {

	public string[] car;
    public Transform self;

    private bool isTrigger;
    private int carSpeed = 4;

    virtual public void Start()
    {
        self = transform;
    }

    void Update()
    {
        if (GameAttribute.CurLevelID < 4)
        {
            return;
        }


        if (!isTrigger && Vector3.Distance(self.position, HeroAgent.heroPos) <60)
        {
            CarMove();
            isTrigger = true;
        }
    }

    private void CarMove()
    {
        // If a line from x 10 to x -10 at height 1 hits anything, no car is spawned. Update still
        // sets isTrigger, so the crossing does not retry until Reset.
        if (Physics.Linecast(new Vector3(10, 1, self.position.z), new Vector3(-10, 1, self.position.z)))
            return;
        if (car.Length == 0)
            return;

        string str = car[Random.Range(0, car.Length)];
        GameObject obj = ObjectPool.GetEnvObj(str);

        bool left = Random.Range(0, 2) == 0 ? true:false;

        if (left)
        {
            obj.transform.position = new Vector3(-12, 0, self.position.z);
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
            obj.transform.DOMoveX(12, carSpeed).SetEase(Ease.Linear);
        }
        else
        {
            obj.transform.position = new Vector3(12, 0, self.position.z);
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            obj.transform.DOMoveX(-12, carSpeed).SetEase(Ease.Linear);

        }

    }

    override public void Reset()
    {
        isTrigger = false;
    }
}
