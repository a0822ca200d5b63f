/// <summary>
/// Gathers the user-facing error messages as constants, covering world download and lookup,
/// connectivity, in-app purchase, saving and world-list retrieval.
/// </summary>
public class Errors
    {
        public const string WORLD_DOWNLOAD_ERROR = "World download error.";
        public const string CHECK_INTERNET_CONNECTION = "Please, check your internet connection.";
        public const string WORLD_FILE_NOT_FOUND = "World file not found.";
        public const string IN_APP_PURCHASE_IS_UNAVAILABLE = "In-App Purchase is not available.";
        public const string ERROR_SAVING_FILE = "Error saving file.";
        public const string CANT_GET_WORLDS_LIST = "Error of getting the list of worlds.";
        public const string PURCHASE_FAILED = "Purchase failed.";
}
