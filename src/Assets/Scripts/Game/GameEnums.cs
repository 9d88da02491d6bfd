/// <summary>
/// 游戏模式
/// </summary>
public enum GameType
{
    None,
    Normal,
    Challenge,
}

/// <summary>
/// 游戏状态（转为 int 作 GameStateManager 的键）
/// </summary>
public enum GameStateEnum
{
    Start,
    Run,
    Over,
}

/// <summary>
/// 启动来源
/// </summary>
public enum FromType
{
    None,
    SDK,
}
