/*
 * Seventeen spell kinds, numbered explicitly from 0 to 16 in alphabetical order of their names.
 */
namespace Assets.Scripts.Player.Spells
{
    public enum SpellType
    {
        ArmageddonSphere = 0,
        Carnage = 1,
        Dive = 2,
        DragonBreath = 3,
        DragonStorm = 4,
        FireCrystal = 5,
        FireFly = 6,
        GreatHammer = 7,
        GreatHelm = 8,
        MagicShield = 9,
        MagicSpear = 10,
        MagicSword = 11,
        Mjolnir = 12,
        OrbOfVoid = 13,
        SharpStar = 14,
        SoulEater = 15,
        StormButterfly = 16,
    }
}
