namespace Assets.Scripts.DailyQuests
{
    public enum WorldName
    {
        Volcano = 0,
    }
}
