/*
 * Base player character. ReadyGo loads stats from a HeroInfo plus DataPowerUp bonuses and starts
 * the run. While running, each frame it auto-fires at targets ahead, refills mana and reports its
 * z to the current game controller. Trigger contacts either smash obstacles (while rushing or
 * shielded) or cost hp and can bounce the hero back a lane through HeroController, and Die runs
 * when hp reaches zero. Heroes of level 25 or above switch to the mech model through Evolve, and
 * Degenerate halves the doubled values again. Ready must run before ReadyGo because it caches the
 * transform and models and adds the controller.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Hero : MonoBehaviour {

    


    //数据
    private int heroID; //id
    private Transform self;

    private GameObject model;
    private GameObject modelMech;

    public HeroController heroController;
    
    /// <summary>
    /// The point is half a unit above the transform; shots start another half unit above that.
    /// </summary>
    public Vector3 heroPos { get { return self.position + new Vector3(0,0.5f,0); } }

    //数值
    private int hp;
    private int birthHP;
    private int maxHp;
    private float mp;
    private int mpRate = 5;
    private int maxMp = 100;

    private int atk;
    private int atkDis = 30;
    private float atkInterval = 0.2f;

    private int plusScoreRate;

    public int PlusScoreRate
    {
        get { return plusScoreRate; }
    }

    protected int skillValue;
    

    //状态
    private bool isRunning;
    private bool isRush;
    private bool isShield;
    private bool isDie;
    private bool isHurt;

    public bool IsHurt
    {
        get { return isHurt; }
    }

    private float time;
    

    public void Ready(int id)
    {
        heroID = id;

        self = transform;
        // Child objects named model and modelMech must exist, because Find returns null for a
        // missing child.
        model = self.Find("model").gameObject;
        modelMech = self.Find("modelMech").gameObject;
        model.SetActive(true);
        modelMech.SetActive(false);

        // Each call adds another HeroController component; ClearController destroys it.
        heroController = this.gameObject.AddComponent<HeroController>();
    }
    virtual public void ReadyGo(HeroInfo heroInfo)
    {
        // This stops coroutines such as a running IEEvolve before Init puts the hero back in the
        // middle lane at the start position.
        StopAllCoroutines();
        heroController.Init();
        isDie = false;

        //共有逻辑
        //基础数据
        maxHp = heroInfo.maxHP + DataPowerUp.PlusHPMax;
        // hp starts at HP, not maxHP, and birthHP keeps that value for Revive.
        hp = birthHP= heroInfo.HP;
        mp = 0;
        maxMp = heroInfo.maxMP + DataPowerUp.PlusMPMax;
        mpRate = heroInfo.mpRate + DataPowerUp.PlusMPRate;
        // Example: ATK 40, PlusATK 5 and extraATKRate 25 give 40 + 5 + (int)(40 × 0.25) = 55.
        atk = heroInfo.ATK + DataPowerUp.PlusATK + (int)(heroInfo.ATK * (DataPowerUp.extraATKRate / 100f));
        plusScoreRate = heroInfo.ScoreRate;
        skillValue = heroInfo.skillValue;

        ViewGame.UpdateHP(hp, maxHp);

        // At level 25 or above, the run animation is not set here; Evolve's coroutine assigns the
        // mech animator after its 0.4 s rise.
        if (heroInfo.level >= 25)
        {
            ViewGame.SetCallPowerUpShow(false);
            Evolve();
        }
        else
        {
            ViewGame.SetCallPowerUpShow(true);
            heroController.SetAnimator(model.GetComponent<Animator>());
            heroController.PlayAnimation("run");

        }

        SetEnable(true);
    }

    public void ClearController()
    {
        // isRunning is cleared before the controller reference is dropped, so Update stops
        // touching heroController.
        StopAllCoroutines();

        isRunning = false;
        heroController = null;




        Destroy(self.GetComponent<HeroController>());
    }

    public void SetEnable(bool value)
    {
        isRunning = value;
        heroController.SetEnable(value);
    }

    void Update()
    {
        // Nothing runs until SetEnable(true), and Die turns it off again.
        if (isRunning)
        {
            HeroAttack();
            MPUpdate();
            GameAttribute.curController.GameUpdate(self.position.z);
        }


    }



    void HeroAttack()
    {
        // There is no auto-fire while rolling or in the air.
        if (heroController.isRoll)
        {
            return;
        }
        if (!heroController.isGrounded)
        {
            return;
        }

        AutoShoot();



    }

    public void AutoShoot()
    {
        Vector3 dir = self.TransformDirection(Vector3.forward);
        Vector3 or = heroPos + new Vector3(0,0.5f,0);

        RaycastHit hit;

        // A shot needs a collider in layer mask 512 within atkDis (30) straight ahead. The timer
        // only advances on frames that have a target, so with atkInterval 0.2 a shot leaves after
        // just over 0.2 s of continuous targeting.
        if (Physics.Raycast(or, dir, out hit, atkDis, 512))
        {
            time += Time.deltaTime;
            if (time > atkInterval)
            {
                Transform target = hit.transform;
                GameObject bullet = Effect.GetEffectObj("Bullet_0");

                bullet.transform.position = or;
                bullet.GetComponent<ParticleSystem>().Play(true);

                // The bullet moves only along z to the target's z in 0.3 s, keeping its x and y.
                // Attack applies damage on arrival, and only if the hero is still running.
                bullet.transform.DOMoveZ(target.position.z, 0.3f).OnComplete(()=>Attack(target, bullet));

                SoundManage.PlaySound("shoot_0");
                heroController.PlayAnimation("attack");
                time = 0;
            }
        }
    }

    public virtual void ActiveShoot()
    {
        // mp must exceed 100, and 100 is deducted.
        if (mp>100)
        {
            mp -= 100;

            Vector3 dir = self.TransformDirection(Vector3.forward);
            Vector3 or = heroPos + new Vector3(0, 0.5f, 0);

            RaycastHit hit;

            Transform target = null;
            // With no hit, the bullet flies 100 units forward from its origin and is destroyed.
            // With a hit, it stops at the hit point's z truncated to an int, and SkillAttack deals
            // the damage.
            int destination = 100;
            if (Physics.Raycast(or, dir, out hit, 100))
            {
                destination = (int)hit.point.z;
                target = hit.transform;
            }


            GameObject bullet = Effect.GetEffectObj("Bullet_Skill_0");

            bullet.transform.position = or;
            bullet.GetComponent<ParticleSystem>().Play(true);

            // SetSpeedBased makes 150 a speed in units per second instead of a duration.
            if (target!=null)
            {
                bullet.transform.DOMove(new Vector3(or.x, or.y, destination), 150).SetSpeedBased().OnComplete(() => SkillAttack(target, bullet));
            }
            else
            {
                bullet.transform.DOMove(or + new Vector3(0, 0, destination), 150).SetSpeedBased().OnComplete(() => Destroy(bullet));
            }

            
        }

    }

    void SkillAttack(Transform target, GameObject bullet)
    {
        if (!isRunning)
            return;

        Effect.Play("Skill_Exo", bullet.transform.position - new Vector3(0, 0, 0.3f));
        Destroy(bullet);

        // Only layer-9 objects take damage; anything else just gets the explosion. Example: atk 55
        // deals (int)82.5 = 82.
        if (target.gameObject.layer == 9)
        {
            MonsterHurt(target.GetComponent<Monster>(), (int)(atk * 1.5f));
        }

        
    }
    void Attack(Transform target, GameObject bullet)
    {

        if (!isRunning)
            return;

        // Unity reports a destroyed object as null, so a target removed during the flight skips
        // the hurt effect, but the bullet is still destroyed.
        if (target!=null)
        {
            Effect.Play("Hurt", bullet.transform.position - new Vector3(0, 0, 0.5f));
            MonsterHurt(target.GetComponent<Monster>(),atk);

            
        }

        Destroy(bullet);

    }

    void MonsterHurt(Monster monster, int value)
    {

        monster.Hurt(value);
    }

    void MPUpdate()
    {
        // Mana grows by mpRate per second until it reaches maxMp, and the last step can pass it.
        // For example, mp 99.9 plus 0.5 gives 100.4.
        if (mp< maxMp)
        {
            mp += Time.deltaTime * mpRate;
            ViewGame.UpdateMpBar(mp,mp/maxMp);
        }
        
    }

    void OnTriggerEnter(Collider collider)
    {
        if (isDie)
            return;

        // isHurt is flagged on every contact, including ones that rush or shield absorb.
        StartCoroutine(BeHurt());

        int layer = collider.gameObject.layer;

        // While rushing or shielded, anything not on layer 8 is smashed. On the ground it is
        // knocked flying with a camera shake; in the air it is destroyed directly. Layer-8
        // contacts fall through to normal damage.
        if (isRush||isShield)
        {
            if (layer != 8)
            {
                if (heroController.isGrounded)
                {
                    GameCamera.Instance.Shake();
                    collider.GetComponent<ColliderUnit>().HitFly();
                }
                else
                {
                    collider.GetComponent<Unit>().Destroy();
                }

                return;
            }
            
        }
        

        // In the air, an obstacle ahead (its z greater than the hero's) is a face hit that costs
        // 100 hp. One level with the hero or behind it only logs Fall.
        if (!heroController.isGrounded)
        {
            float offestZ = self.position.z - collider.transform.position.z;
            if (offestZ < 0)
            {
                ImpactFace(collider.gameObject);
            }
            else
            {
                Fall();
            }
        }
        else
        {
            // On the ground, an obstacle within 0.1 in x is a head-on hit that costs 100 hp and
            // hides the obstacle. Any other contact is a side hit that costs 50 hp and bounces the
            // hero back to its previous lane.
            float offestX = self.position.x - collider.transform.position.x;

            if (Mathf.Abs(offestX) < 0.1f)
            {
                ImpactFace(collider.gameObject);
            }
            else
            {
                Impact(offestX);
            }

            
        }


        


    }
    IEnumerator BeHurt()
    {
        isHurt = true;
        // Yielding 1 waits a single frame, so IsHurt stays true only until the next frame.
        yield return 1;
        isHurt = false;
    }

    void Die()
    {

        if (isDie)
        {
            return;
        }
        // The game controller decides whether this death ends the run. If it returns false, isDie
        // stays false and hp is untouched, so a later hit can call Die again.
        bool boomGameOver = GameAttribute.curController.GameDie();

        if (boomGameOver)
        {
            isDie = true;

            SetEnable(false);
            GameCamera.Instance.Shake(0.15f, 0.2f);

            //ani

            heroController.PlayDie();

            hp = 0;
            ViewGame.UpdateHP(hp, maxHp);
        }

        
    }

    void Fall()
    {
        Debug.Log("Fall");
    }

    void ImpactFace(GameObject obj)
    {
        obj.SetActive(false);

        // hp can go negative here. If Die ended the run it has already set hp to 0, so the HP
        // display shows 0.
        hp -= 100;
        if (hp <= 0)
        {
            Die();
        }

        ViewGame.UpdateHP(hp, maxHp);

        ViewWidget.PopHurt(100, self.position + new Vector3(0, 1.5f));
    }

    void Impact(float offest)
    {
        heroController.Impact(offest);

        hp -= 50;
        if (hp <=0)
        {
            Die();
        }

        ViewGame.UpdateHP(hp, maxHp);

        ViewWidget.PopHurt(50, self.position + new Vector3(0, 1.5f));
    }


    public void SetRush(bool value)
    {
        isRush = value;
    }
    public void SetShield(bool value)
    {
        isShield = value;
    }
    public void AddHP(int value)
    {
        hp = Mathf.Min(hp + value , maxHp);
        ViewGame.UpdateHP(hp, maxHp);
    }
    public void AddMP(int value)
    {
        // Mana from a bottle is capped at maxMp, like healing.
        mp = Mathf.Min(mp + value, maxMp);
        ViewGame.UpdateMpBar(mp, mp / maxMp);
    }
    public void Revive()
    {
        isDie = false;
        // Revive restores birthHP, which Evolve and Degenerate keep in step with the hero's
        // current form.
        hp = birthHP;

        ViewGame.UpdateHP(hp, maxHp);

        heroController.PlayAnimation("run");
        SetEnable(true);
    }

    public void Evolve()
    {
        // Example: 300/500 hp becomes 600/1000, and revive hp becomes 600, the doubled current hp
        // rather than the doubled starting hp.
        maxHp *= 2;
        hp *= 2;
        mpRate *= 2;

        birthHP = hp;

        ViewGame.UpdateHP(hp, maxHp);

        StartCoroutine(IEEvolve());

    }

    IEnumerator IEEvolve()
    {
        SoundManage.PlaySound("evolve");

        Effect.Play("Smoke_Evo", self.position);

        // The camera pulls in while the hero stops and rises to y 7 over 0.4 s; the wait lets that
        // finish before the models swap.
        GameCamera.Instance.SetDistance(-2, 0.5f);

        heroController.SetSpeed(0);

        self.DOMoveY(7, 0.4f);

        yield return new WaitForSeconds(0.4f);

        modelMech.SetActive(true);
        model.SetActive(false);

        heroController.SetAnimator(modelMech.GetComponent<Animator>());

        heroController.PlayAnimation("evo");

        // The hero drops back to local y 0 in 0.2 s, and the 0.15 s wait fires the shake and crack
        // effect just before it lands.
        self.DOLocalMoveY(0, 0.2f);

        yield return new WaitForSeconds(0.15f);

        GameCamera.Instance.Shake(0.35f, 0.6f);

        Effect.Play("Exo_Crack", new Vector3(self.position.x, 0.1f, self.position.z + 0.8f));

        // Every collider within 20 units that carries a ColliderUnit is sent flying.
        Collider[] hitColliders = Physics.OverlapSphere(self.position, 20);

        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<ColliderUnit>())
            {
                hitColliders[i].GetComponent<ColliderUnit>().HitFly();
            }
        }

        yield return new WaitForSeconds(0.5f);
        GameCamera.Instance.SetDistance(0,2);
        heroController.SpeedReset();
    }

    public void Degenerate()
    {
        // Integer halving loses odd remainders, e.g. 75 hp becomes 37; birthHP halves with them,
        // so a revive gives the hp of the hero's current form.
        maxHp /= 2;
        hp /= 2;
        birthHP /= 2;
        ViewGame.UpdateHP(hp, maxHp);

        mpRate /= 2;


        modelMech.SetActive(false);
        model.SetActive(true);

        heroController.SetAnimator(model.GetComponent<Animator>());

        heroController.PlayAnimation("run");

        GameObject eff = Effect.GetEffectObj("Smoke_End");
        eff.transform.SetParent(self);
        eff.transform.localPosition = Vector3.zero;

    }

    /// <summary>
    /// The increase lasts until the next ReadyGo recomputes mpRate from HeroInfo.
    /// </summary>
    public void SetExtraMpRate(int value)
    {
        mpRate += value;
    }
}
