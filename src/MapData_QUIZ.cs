/*
 * Combines a level's JSON from dataMap/quiz (person, related idiom, prizes, task items, dialogue)
 * with question records from the database. DBHandler's database must already be open, because
 * getQuestionDataForQuiz does not open it.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


[System.Serializable]
public class MapData_QUIZ
{

	public string people;
	public string relatedCY;

	public StoryDLG_Data dlgData = new StoryDLG_Data ();

	public List<string> prizeList = new List<string> ();
	public List<string> taskItemList = new List<string> ();

	public List<QUIZ_RECORD> dataList = new List<QUIZ_RECORD>();

	public static MapData_QUIZ readData(string dataFileName)
	{
		TextAsset textAsset = (TextAsset)Resources.Load (string.Format ("dataMap/quiz/" + dataFileName));

		JObject o = JObject.Parse(textAsset.text);
		MapData_QUIZ m = new MapData_QUIZ();
		m.people = o["people"].ToString();
		m.relatedCY = o["relatedCY"].ToString();

		foreach (JToken prize in o["prize"]) {
			m.prizeList.Add (prize.ToString ());
		}

		foreach (JToken taskItem in o["taskItem"]) {
			m.taskItemList.Add (taskItem.ToString ());
		}

		//解析剧情数据
		foreach (JToken jToken in o["dlgContents"])
		{
			StoryDLG_DLGContent s = new StoryDLG_DLGContent(jToken.ToObject<JObject>());
			m.dlgData.m_dialogList.Add (s);
		}

		// The number after the first four characters of the file name selects the question set,
		// e.g. a name like abcd12 gives 12. A name shorter than four characters, or a non-numeric
		// remainder, throws.
		int index = int.Parse( dataFileName.Substring (4,dataFileName.Length - 4));
		m.dataList = DBHandler.getQuestionDataForQuiz (index);

       return m;
   }
}
