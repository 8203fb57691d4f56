/*
 * Shapes for a version check, which sends store and version strings and receives an image URL, and
 * for setting a username under an Id.
 */
namespace ServerSharedCode.Tracking
{
    public class CheckVersionRequestModel
    {
        public string StoreName { get; set; }
        public string GameVersion { get; set; }
    }

    public class CheckVersionResponseModel
    {
        public string ImageURL { get; set; }
    }

    public class SetUsernameRequestModel
    {
        public string Id { get; set; }

        public string Username { get; set; }
    }
}
