/*
 * Reads one level from dataMap/pp JSON: two sentences with their writers, a related idiom, the
 * prize list, and the story dialogue entries.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_PP
{

    public string sentence1;
    public string sentence2;
    public string writer1;
    public string writer2;
    public string relatedCY;

	public List<string> prizeList = new List<string> ();

    public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public static MapData_PP readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/pp/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_PP m = new MapData_PP();
		m.sentence1 = o["sentence1"].ToString();
		m.sentence2 = o["sentence2"].ToString();
		m.writer1 = o["writer1"].ToString();
		m.writer2 = o["writer2"].ToString();
		m.relatedCY =  o["relatedCY"].ToString();

		// Prize entries are kept as strings in file order; a missing prize key makes the loop
		// throw.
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
