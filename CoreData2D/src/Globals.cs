/*
 * Holds two constant path strings, one for sprites and one for content.
 */
namespace CoreData2D
{
    class Globals
    {
        public const string SpritePath = "Sprites";
        public const string ContentPath = "Content";
    }
}
