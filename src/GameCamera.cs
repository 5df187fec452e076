/*
 * Places the main camera. It remembers its scene pose as the menu view; Ready puts it behind and
 * above the hero, Run makes it follow the hero along z in every LateUpdate, and Stop returns it to
 * the menu view. SetDistance tweens an extra follow offset, and Shake adds a random jitter for a
 * set time, which is taken off again before the next frame's position is worked out.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 主摄像机：菜单时停在场景里的位置，跑酷时在英雄身后上方沿 z 跟随。
/// </summary>
public class GameCamera : MonoBehaviour
{
    public static GameCamera Instance;

    // 跟随距离（身后）、高度（上方）、俯角
    public float distance = 6f;
    public float height = 4f;
    public float angle = 20f;

    private Transform self;
    private Transform hero;
    private bool isRun;
    private float extra;
    private Tweener distTween;

    private Vector3 menuPos;
    private Quaternion menuRot;

    private float shakeTime;
    private float shakeStrength;
    private Vector3 shakeOffset;

    void Awake()
    {
        Instance = this;
        self = transform;
        // Captured once in Awake, so Stop always returns the camera to where it stood in the
        // scene.
        menuPos = self.position;
        menuRot = self.rotation;
    }

    // 摆到英雄身后上方
    public void Ready(Transform hero)
    {
        this.hero = hero;
        isRun = false;
        extra = 0;
        shakeOffset = Vector3.zero;
        // With the defaults the camera sits 4 above and 6 behind the hero, pitched down 20
        // degrees.
        self.position = hero.position + new Vector3(0, height, -distance);
        self.rotation = Quaternion.Euler(angle, 0, 0);
    }

    public void Run()
    {
        isRun = true;
    }

    // 停止跟随，回到菜单视角
    public void Stop()
    {
        isRun = false;
        if (distTween != null) distTween.Kill();
        extra = 0;
        shakeTime = 0;
        shakeOffset = Vector3.zero;
        self.position = menuPos;
        self.rotation = menuRot;
    }

    public void Shake()
    {
        Shake(0.2f, 0.3f);
    }

    public void Shake(float duration, float strength)
    {
        shakeTime = duration;
        shakeStrength = strength;
    }

    // 跟随距离偏移 offset（负数拉近），time 秒内完成
    public void SetDistance(float offset, float time)
    {
        if (distTween != null) distTween.Kill();
        // Replaces any running distance tween; extra moves from its current value to offset, so
        // SetDistance(-2, 0.5f) brings the camera 2 closer over half a second.
        distTween = DOTween.To(() => extra, x => extra = x, offset, time);
    }

    void LateUpdate()
    {
        // Last frame's shake is removed first, so jitter never builds up in the stored position.
        Vector3 pos = self.position - shakeOffset;
        if (isRun && hero != null)
        {
            // Only z follows the hero; x and y stay where Ready put them.
            pos.z = hero.position.z - (distance + extra);
        }

        shakeOffset = Vector3.zero;
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            // Every frame while time remains, a new offset within plus or minus strength is picked
            // on x and y.
            shakeOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeStrength;
        }
        self.position = pos + shakeOffset;
    }
}
