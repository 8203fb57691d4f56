/*
 * Resource kinds, each with an explicit number from 0.
 */
namespace Assets.Scripts
{
    public enum ResourceType
    {
        Coins = 0,
        Crowns = 1,
        Stars = 2,
    }
}
