/*
 * Reads one level from dataMap/pd JSON into three timu/confuse string pairs, the prize list, and
 * the story dialogue entries.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_PD
{

	public string timu1;
	public string confuse1;
	public string timu2;
	public string confuse2;
	public string timu3;
	public string confuse3;

	public List<string> prizeList = new List<string> ();

	public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public static MapData_PD readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/pd/" + dataFileName));
		string text = textAsset.text;

		// When the global g_bEncrypte flag is set, the asset text goes through
		// MyEncrypt.Decryption before parsing, so the stored files must match that flag or
		// JObject.Parse fails.
		if (Global.g_bEncrypte) {
			text = MyEncrypt.Decryption (text);
		}


		JObject o = JObject.Parse(text);
		MapData_PD m = new MapData_PD();
		m.timu1 = o["timu1"].ToString();
		m.confuse1 = o["confuse1"].ToString();
		m.timu2 = o["timu2"].ToString();
		m.confuse2 = o["confuse2"].ToString();

		m.timu3 = o["timu3"].ToString();
		m.confuse3 =  o["confuse3"].ToString();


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
