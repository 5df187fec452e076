// 道具类型，值为道具id
public enum PowerUpType
{
    // 机甲变身
    Exo = 204
}
