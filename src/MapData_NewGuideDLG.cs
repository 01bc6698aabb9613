/*
 * Loads only the dialogue entries from the fixed Resources asset story/newGuide; it takes no file
 * name and reads no prizes.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_NewGuideDLG
{
	public StoryDLG_Data dlgData = new StoryDLG_Data ();


	public static MapData_NewGuideDLG readData()
	{
		TextAsset textAsset = (TextAsset)Resources.Load ("story/newGuide");

		JObject o = JObject.Parse(textAsset.text);
		MapData_NewGuideDLG m = new MapData_NewGuideDLG();

		//解析剧情数据
		foreach (JToken jToken in o["dlgContents"])
		{
			StoryDLG_DLGContent s = new StoryDLG_DLGContent(jToken.ToObject<JObject>());
			m.dlgData.m_dialogList.Add (s);
		}

		return m;
	}
}
