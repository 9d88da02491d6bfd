public class GameSdkKey
{
}
