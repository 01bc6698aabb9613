/*
 * Reads one level from dataMap/xxl JSON into the map string, an idiom, the task fields, prizes,
 * and dialogue. It also holds grid layout values as static fields shared by all instances.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class MapData_XXL
{
	/// <summary>
	/// readData does not assign these two lists, so they are null after loading.
	/// </summary>
	public List<Vector2> dataPosIndexList;
	public List<Vector2> crossPosIndexList; 
	public string mapStr;
	public string taskType;
	public string taskValue;
	public string taskDesc;
	public string cy;


	public List<string> prizeList = new List<string> ();

	public StoryDLG_Data dlgData = new StoryDLG_Data ();


	/// <summary>
	/// These are public, static and writable, so a change affects every user of the grid values.
	/// </summary>
	public static int gridHeight = 8;
	public static int gridWidth = 8;

	/// <summary>
	/// With the values here, offsetx equals -(gridWidth * w) / 2: 8 × 84 = 672, and half of that is
	/// 336.
	/// </summary>
	public static int offsetx = -336;
	public static int offsety = -350;

	public static int w = 84;
	public static int h = 84;
	public static int gap = 0;


	public static MapData_XXL readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/xxl/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_XXL m = new MapData_XXL();
		m.mapStr = o["mapStr"].ToString();
		// Commas are stripped, e.g. "1,0,2" becomes "102".
		m.mapStr = m.mapStr.Replace(",","");
		m.cy =  o["cy"].ToString();
		m.taskType = o["taskType"].ToString();
		m.taskValue = o["taskValue"].ToString();
		m.taskDesc =  o["taskDesc"].ToString();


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
