namespace Assets.Scripts
{
    /// <summary>
    /// Physics layers named by the code (the numbers the other scripts write as literals).
    /// </summary>
    public enum Layer
    {
        Units = 9,
        Player = 16,
        Boss = 21,
    }
}
