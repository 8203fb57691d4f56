/*
 * Request and response shapes for loading and saving game progress. The progress is an opaque byte
 * array keyed by Id, and each response carries a success flag.
 */
namespace ServerSharedCode.ProgressSaving
{
    public class GetGameProgressRequestModel
    {
        public string Id { get; set; }
    }

    public class GetGameProgressResponseModel
    {
        public bool IsSucceeded { get; set; }

        /// <summary>
        /// Defaults to null, since nothing here assigns it.
        /// </summary>
        public byte[] GameProgress { get; set; }
    }

    public class SetGameProgressRequestModel
    {
        public string Id { get; set; }

        public byte[] GameProgress { get; set; }
    }

    public class SetGameProgressResponseModel
    {
        public bool IsSucceeded { get; set; }
    }
}
