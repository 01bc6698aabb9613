/*
 * Loads one level from dataMap/hsjl JSON into three lists kept in file order: idiom placement
 * items from idioms, prize strings, and story dialogue entries.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class MapData_HSJL
{
	public List<HSJL_CI_ITEM> m_hsjlCiList = new List<HSJL_CI_ITEM>();
	public List<string> prizeList = new List<string> ();

	public StoryDLG_Data dlgData = new StoryDLG_Data ();



	/// <summary>
	/// Value type built directly from one JSON object. Each of its five keys must be present,
	/// because calling ToObject on the null token of a missing key throws.
	/// </summary>
	public struct HSJL_CI_ITEM
	{
		public string name;
		public string visiableStr;
		public int oriType;
		public int startPosX;
		public int startPosY;

		public HSJL_CI_ITEM(JObject jobj)
		{
			name = jobj["name"].ToObject<string>();
			visiableStr = jobj["visiableStr"].ToObject<string>();
			oriType = jobj["oriType"].ToObject<int>();
			startPosX = jobj["startPosX"].ToObject<int>();
			startPosY = jobj["startPosY"].ToObject<int>();
		}
	}

	public static MapData_HSJL readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/hsjl/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_HSJL m = new MapData_HSJL();
		//解析所有成语
		foreach (JToken ciJson in o["idioms"])
		{
			// Because HSJL_CI_ITEM is a struct, the list stores a copy of each item.
			MapData_HSJL.HSJL_CI_ITEM ciItem = new MapData_HSJL.HSJL_CI_ITEM(ciJson.ToObject<JObject>());
			m.m_hsjlCiList.Add (ciItem);
		}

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
