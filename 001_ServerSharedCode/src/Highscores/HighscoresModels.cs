/*
 * Plain data shapes for highscore exchanges, with only properties and no logic. One request and
 * response pair sends a player's Id, score, world name and friend ids, and gets back friend
 * records plus the player's own position and score. Another pair sets a score for a world.
 */
using System.Collections.Generic;

namespace ServerSharedCode.Highscores
{
    public class GetFacebookFriendsHighscoresRequestModel
    {
        public string Id { get; set; }

        public int Highscore { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null unless a caller assigns a list.
        /// </summary>
        public List<string> FriendsIds { get; set; }

        public string WorldName { get; set; }
    }

    public class GetFacebookFriendsHighscoresResponseModel
    {
        public List<HighscoreTableRecord> FriendsHighscores { get; set; }

        public int PlayerPosition { get; set; }

        public int PlayerHighscore { get; set; }

        public string WorldName { get; set; }
    }

    /// <summary>
    /// One entry per id and score in the friends response.
    /// </summary>
    public class HighscoreTableRecord
    {
        public string Id { get; set; }

        public int Highscore { get; set; }
    }

    public class SetHighscoreRequestModel
    {
        public string Id { get; set; }

        public int Highscore { get; set; }

        public string WorldName { get; set; }
    }

    public class SetHighscoreResponseModel
    {
        /// <summary>
        /// Kept apart from the request's Highscore, so a caller reads the value reported back here.
        /// </summary>
        public int SetValue { get; set; }

        public string WorldName { get; set; }
    }
}
