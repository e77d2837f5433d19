/*
 * Holds shared error message text as string constants. Entries ending in a colon and a space are
 * prefixes, so a detail such as an entity or file name can follow them.
 */
namespace Manticore
{
    /// <summary>
    /// Error message constants.
    /// </summary>
    public static class Errors
    {
        #region Constants
        public const string OutOfEntityIds = "We've seem to have run out of Entity IDs";
        public const string EntityAlreadyExists = "This entity already exists in the manager: ";

        public const string FailedToSerializeLevel = "Level serialization failure: ";
        public const string FailedToSaveLevel = "Level save failure: ";

        public const string LevelNotFound = "Level file not found: ";
        public const string FailedToLoadLevel = "Failed to load level: ";
        #endregion
    }
}
