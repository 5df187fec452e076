/// <summary>
/// 商品: 价格(元), 目标规则, 奖励物品和已购买次数
/// </summary>
public class ShopItem
{
    public string pid;
    public string name;
    public int price;
    /// <summary>
    /// FullProp/FullLevel/FullADV/Hero/UnlockLevel 作用于购买时的目标id, 空为只给物品
    /// </summary>
    public string target;
    public Prop[] items;
    public int buyCount;

    public ShopItem(string pid, string name, int price, string target, Prop[] items)
    {
        this.pid = pid;
        this.name = name;
        this.price = price;
        this.target = target;
        this.items = items;
        buyCount = 0;
    }
}
