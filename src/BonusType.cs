/// <summary>
/// A bonus thrown out of a sliced star; the name also builds the prefab key "bonus_" + name.
/// </summary>
public enum BonusType
{
    None,
    Bomb,
    Buddha,
    Shield,
    Ice,
    Bamboo,
}
