/// <summary>
/// Each name is also the achievement's id on the social platform.
/// </summary>
public enum AchievmentId
{
    CoinFinder,
    CoinCollector,
    CoinLover,
    CartoonCoinChampion,
    CartoonCoinTycoon,
    Runner,
    MiddleDistanceRunner,
    DistanceRunner,
    MarathonMan,
    WinterOlympics,
    SlapHappy,
    PunchDrunk,
    CatFood,
    BatteringRam,
    PlantFood,
    BearHug,
    StarMan,
    SuperStarMan,
    StarLord,
    StarChief,
    TreasureHunter,
    TreasureCollector,
    TreasureKing,
    TreasureMonarch,
    CartoonNinja,
    TheIceKing,
}
