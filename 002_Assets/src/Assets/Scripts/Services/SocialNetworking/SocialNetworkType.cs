/*
 * Lists the social networks the game knows, with Facebook as the only one.
 */
namespace Assets.Scripts.Services.SocialNetworking
{
    public enum SocialNetworkType
    {
        Facebook
    }
}
