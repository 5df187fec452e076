/*
 * Obstacle that remembers its starting position and rotation, restores them and re-enables its
 * collider on Reset, and on each Start or Reset attaches one random pooled widget above itself.
 * HitFly launches it away with tweens and calls Destroy when the move ends.
 */
using UnityEngine;
using DG.Tweening;

public class ColliderUnit : Unit {

    protected Collider coll;
    public Transform self;

    private Vector3 oriPos;
    private Quaternion oriAngle;
    public string[] randomWidget;
    public int widgetOffestY;

    virtual public void Start() {

        self = transform;
        coll = self.GetComponent<Collider>();

        oriPos = self.position;
        oriAngle = self.rotation;

        RandomWidget();
    }

    override public void Reset() {
        coll.enabled = true;
        self.position = oriPos;
        self.rotation = oriAngle;

        RandomWidget();
    }

    public void RandomWidget()
    {
        if (randomWidget.Length>0)
        {
            string str = randomWidget[Random.Range(0, randomWidget.Length)];

            GameObject obj = ObjectPool.GetObsObj(str);

            obj.transform.SetParent(self);
            obj.transform.localPosition = new Vector3(0, widgetOffestY, 0);
            obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        
    }

    virtual public void HitFly()
    {
        coll.enabled = false;
        // Int Random.Range excludes its maximum, so x falls in -4..3, y in 5..9 and z in 50..69.
        // For example, (2,7,60) moves the object 2 sideways, 7 up and 60 forward over 0.5 s while
        // it spins by (20,70,600) degrees.
        Vector3 v3 = new Vector3(Random.Range(-4,4),Random.Range(5, 10), Random.Range(50, 70));
        self.transform.DORotate(v3*10, 0.5f, RotateMode.FastBeyond360);
        self.transform.DOMove(v3, 0.5f).SetRelative().OnComplete(Destroy);

    }
}
