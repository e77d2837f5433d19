/*
 * Holds shared message strings for NPException. Some end in a separator so a name can be appended,
 * and AnimationNotFoundInSheet takes string.Format arguments in the order animation, reference and
 * sheet.
 */
using System.Linq;

namespace CoreData2D
{
    public static class Errors
    {
        public const string Unknown = "Some crazy shit happened.  Unknown error";
        public const string NotEnoughVertices = "Not enough vertices to create shape";
        public const string FailedToLoadSpritesheet = "Failed to load sprite sheet: ";
        public const string AnimationNotFound = "Animation not found: ";
        public const string AnimationControllerNullMode = "Animation Controller cannot play in Null Mode";
        public const string SpriteSheetNotFoundInCache = "SpriteSheet could not be found in cache: ";
        public const string AnimationNotFoundInSheet = "Could not find Animation: {0} using Reference: {1} from Sheet: {2}";
    }
}
