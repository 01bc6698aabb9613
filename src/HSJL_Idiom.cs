/*
 * Plain data with no behaviour; positions starts as an empty list rather than null.
 */
using System.Collections.Generic;

/// <summary>
/// 题目中的一个成语：名称、方向和每个字的格子位置（由HSJL_Timu生成）
/// </summary>
public class HSJL_Idiom
{
	public string name;
	public int ori;//方向：1竖起，其他横起
	public List<HSJL_Position> positions = new List<HSJL_Position>();
}
