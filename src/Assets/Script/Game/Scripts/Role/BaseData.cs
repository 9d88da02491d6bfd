/// <summary>
/// 数据基类
/// </summary>
public class BaseData
{
}
