/*
 * Reads one level from dataMap/lx JSON into two left/right/tip/type sets, a related idiom, the
 * prize list, and the story dialogue. Every listed key must exist in the file, or ToString throws
 * on the null token.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_LX
{

	public string left;
	public string right;
	public string tip;
	public string type;
	public string left2;
	public string right2;
	public string tip2;
	public string type2;
	public string relateCY;

	public List<string> prizeList = new List<string> ();

	public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public static MapData_LX readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/lx/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_LX m = new MapData_LX();
		m.left = o["left"].ToString();
		m.right = o["right"].ToString();
	
		m.tip = o["tip"].ToString();
		m.type =  o["type"].ToString();
		m.left2 = o["left2"].ToString();
		m.right2 = o["right2"].ToString();

		m.tip2 = o["tip2"].ToString();
		m.type2 =  o["type2"].ToString();
		m.relateCY =  o["relateCY"].ToString();

		// Prize entries are kept as strings in the order they appear in the file.
		foreach (JToken prize in o["prize"]) {
			m.prizeList.Add (prize.ToString ());
		}

		//解析剧情数据
		foreach (JToken jToken in o["dlgContents"])
		{
			StoryDLG_DLGContent s = new StoryDLG_DLGContent(jToken.ToObject<JObject>());
			m.dlgData.m_dialogList.Add (s);
		}

      return m;
  }
}
