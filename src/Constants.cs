/// <summary>
/// Shared constants: server path prefixes built by concatenation, the save file name, the 100-point
/// score ceiling used by Utils.GetScore, and timings, including the base rotation duration used by
/// Rotation.
/// </summary>
public class Constants
{
    public const string URL = "http://tesseract.games.example/";
    public const string URL_GAME_DATA = URL + "game_data/windows/";
    public const string URL_BUNDLES = URL_GAME_DATA + "bundles/";
    

    public const string DATA_FILE_NAME = "data.dat";
    public const float MAX_SCORE = 100f;
    public const float CONNECTING_BLOCK_DURATION = 1.5f;
    public const float CLICK_THRESHOLD = 0.25f;
    public const float ROTATION_DURATION = 0.25f;
    public const float MOVE_TILE_OFFSET = 0.001f;
    public const float TELEPORT_DURATION = 2f;
    public const float EXIT_TELEPORT_DURATION = 4f;
}
