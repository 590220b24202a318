/// <summary>
/// Atlas kinds, with None as the first value and three Common variants.
/// </summary>
public enum SwitchAtlasType
{
    None,
    Common,
    Common2,
    Common3,
    Collections,
    BonusLocation,
}
