/*
 * Loads one level's settings from a JSON TextAsset under Resources/dataMap/fhl, including the
 * story dialogue list built from dlgContents. A missing asset or a missing key raises an
 * exception: Resources.Load then returns null, and the JObject indexer returns null for an absent
 * key.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Newtonsoft.Json.Linq;




[System.Serializable]
public class MapData_FHL
{
	public string lingpai;
	public string[] enemyList;
	public int enemyGeneralMode;
	public string prize;
	public string tip_cy;

    public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public static MapData_FHL readData(string dataFileName)
	{
		// string.Format receives the already joined path, so a { or } in dataFileName makes it
		// throw.
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/fhl/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_FHL m = new MapData_FHL();
		m.lingpai = o["lingpai"].ToString();
		m.enemyGeneralMode = o["enemyGeneralMode"].ToObject<int>();
		m.enemyList = o["enemyList"].ToObject<string[]>();
		m.tip_cy =  o["tip_cy"].ToString();

		// Each element overwrites prize, so only the last entry of the prize array is kept; an
		// empty array leaves prize null.
		foreach (JToken prize in o["prize"]) {
			m.prize =  prize.ToString ();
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
