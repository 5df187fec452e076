/*
 * Caches the tagged game scene root and sets the AES key and IV.
 */
using UnityEngine;

public class Global
{
    public static Transform GameScene;

    public static void Init()
    {
        GameScene = GameObject.FindWithTag("GameScene").transform;
        AES.InitDefaultKeyIV();
    }
}
