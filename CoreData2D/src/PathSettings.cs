namespace CoreData2D
{
    /// <summary>
    /// Just a simple static container for paths / extensions
    /// </summary>
    public static class PathSettings
    {
	  /// <summary>
	  /// Shared mutable settings that start empty; the host application must set them before use.
	  /// </summary>
	  public static string GraphicsSpriteSheetsPath = string.Empty;
	  public static string GraphicsSpriteSheetsPathWithContentRoot = string.Empty;
	  public static string GraphicsExtension = ".png";
	  /// <summary>
	  /// The XML description keeps the image extension too, as in name.png.xml.
	  /// </summary>
	  public static string GraphicsXMLExtension = ".png.xml";
    }
} // End of CoreData2D namespace
