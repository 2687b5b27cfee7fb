/// <summary>
/// Inherits every member of GenericMoviePlayer without adding or overriding any.
/// </summary>
public class BELVONIAAndroidMoviePlayer : MIVIRO.GenericMoviePlayer
{
}
