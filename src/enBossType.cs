// The boss kinds; each name gives the prefab "boss_<name>" (assets/bundle/game/prefabs/boss/boss_<name>.prefab).
public enum enBossType
{
    Doom,
    Breed,
    Expand,
    Accelerate,
    Ghost,
    Smoke
}
