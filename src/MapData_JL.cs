/*
 * Reads one level from dataMap/jl JSON: the map string, an idiom, a task type, the prize list, and
 * the story dialogue.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_JL
{

    public string mapStr;
	public string taskType;
	public string taskValue;
    public string cy;


	public List<string> prizeList = new List<string> ();

	public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public static MapData_JL readData(string dataFileName)
    {
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/jl/" + dataFileName));

        JObject o = JObject.Parse(textAsset.text);
		MapData_JL m = new MapData_JL();
		m.mapStr = o["mapStr"].ToString();
		// Commas are stripped from the map string, e.g. "1,0,2" becomes "102".
		m.mapStr = m.mapStr.Replace(",","");
        m.cy =  o["cy"].ToString();
		m.taskType = o["taskType"].ToString();


		foreach (JToken prize in o["prize"])
		{
			m.prizeList.Add(prize.ToString());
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
