/// <summary>
/// 图形字体（Desktop 只声明了该类型的字段）
/// </summary>
public class GraphicsFont
{
}
