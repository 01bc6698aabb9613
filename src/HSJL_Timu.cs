/*
 * Converts level data into grid positions, one per character, and tracks whether each word is
 * complete across the boxes bound to it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HSJL_Position
{
	public int columnX;
	public int rowY;
	public bool isVisible;
	public string text;

}

public class HSJL_Timu
{
	public List<HSJL_Idiom> idioms = new List<HSJL_Idiom>();

	public HSJL_Timu(MapData_HSJL rawData)
	{
		foreach (var ciItem in rawData.m_hsjlCiList)
		{
			HSJL_Idiom idiom = new HSJL_Idiom();//第三次： 创建一个HSJL_Idiom类实例
			idiom.name = ciItem.name;
			idiom.ori = ciItem.oriType;
			for (int i = 0; i < ciItem.name.Length; i++)//第四次： 遍历一个词语的每个字
			{
				HSJL_Position posData = new HSJL_Position();//第五次： 创建一个词语的位置实例
				posData.text = ciItem.name[i].ToString();//获取一个字
				if (ciItem.oriType == 1)//竖起词语
				{
					// oriType 1 runs towards lower row numbers. For example, start row 5 puts the
					// third character (i = 2) at row 3, in the same column. Any other value runs
					// to the right along the row.
					posData.rowY = ciItem.startPosY - i;//把开始点+每个字的偏移值得到当前字的坐标
					posData.columnX = ciItem.startPosX;
					// visiableStr needs one digit per character, and only "1" makes a character
					// visible.
					posData.isVisible = ciItem.visiableStr[i].ToString() == "1" ? true : false;//获取显示方式
				}
				else//横起词语
				{
					posData.rowY = ciItem.startPosY;
					posData.columnX = ciItem.startPosX + i;//把开始点+每个字的偏移值得到当前字的坐标
					posData.isVisible = ciItem.visiableStr[i].ToString() == "1" ? true : false;//获取显示方式
				}
				idiom.positions.Add(posData);
			}
			idioms.Add(idiom);
		}
	}

}

public class HSJL_ChengYu
{
	public string name;
	public string mean;
	public int ori;
	public bool bFinish;

	public List<GameObject> objList = new List<GameObject>();

	public bool checkFinish()
	{
		for (int i = 0; i < objList.Count; i++)
		{
			// A word is complete when every bound box shows its answer. bFinish is set here and
			// never cleared.
			if (objList[i].GetComponent<HSJL_Box>().m_disTxt !=
				objList[i].GetComponent<HSJL_Box>().m_txt)
			{
				return false;
			}
		}
		bFinish = true;

		return true;
	}

	public System.Collections.IEnumerator setFinishState()
	{
		// The effect plays at the first box. After 0.2 seconds each box shakes and switches to its
		// finished state.
		Effect.createHSJL_Cross_Ef(objList[0].transform.position, ori);
		Global.g_playSound("bomb");
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < objList.Count; i++)
		{
			objList[i].transform.DOShakeScale(0.3f, 1, 10, 90, true);
			objList[i].GetComponent<HSJL_Box>().setFinishState();
		}
	}

}
