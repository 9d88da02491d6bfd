/// <summary>
/// 带钻石的方块位置
/// </summary>
public class DiamondMergeData : BaseData
{
    /// <summary>列下标</summary>
    public int ColumnIndex { get; set; }

    /// <summary>行下标</summary>
    public int LineIndex { get; set; }
}
