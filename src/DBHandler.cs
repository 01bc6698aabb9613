/*
 * Static access layer over one SQLite database held in m_sql. openDB picks the database file by
 * language; on Android it first copies that file out of the APK to writable storage. closeDB
 * releases the database. Every query method opens the helper's connection, gets a reader from an
 * m_sql call, copies columns into game types or Unity rich-text strings, and closes the connection
 * before each return. Only searchCiTiaoDetail opens the database itself when none is open; the
 * other queries need openDB to have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class DBHandler
{
	/// <summary>
	/// The one helper shared by all methods. Null means no database is open; closeDB sets this
	/// state and openDB replaces it.
	/// </summary>
	private static SQLiteHelper m_sql;

    /// <summary>
    /// Chooses the database file by the current language: the Chinese language type gets qycy.json,
    /// and every other value gets the _tr file.
    /// </summary>
    public static void openDB()
    {
		if (UserData.g_languageType == MyLanguageType.LAN_TYPE_CH) {
			openDB ("qycy.json");
		} else {
			openDB ("qycy_tr.json");
		}
    }

	/// <summary>
	/// Any open helper is closed first, so only one connection object exists at a time. Non-Android
	/// builds open the file in StreamingAssets directly. Android cannot open a file that sits
	/// inside the APK archive, so the file is copied to persistentDataPath and opened from there.
	/// </summary>
	public static void openDB(string DBName)
    {
        if (null != m_sql)
        {
            closeDB();
        }
		if (Application.platform != RuntimePlatform.Android)
        {
			string dbPath = Application.streamingAssetsPath + "/" + DBName;
            m_sql = new SQLiteHelper("data source=" + dbPath);
        }
        else
        {
			//从jar包中复制到外存中  
			string versionStr = Application.version;
			// The app version is appended to the copy's name, e.g. qycy.json with version 1.2
			// becomes qycy.json1.2. A new version therefore makes a fresh copy, while an existing
			// copy is never refreshed within the same version.
			string dbPath = Application.persistentDataPath + "/"+ DBName + versionStr;
            if (!System.IO.File.Exists(dbPath))
            {
				// The jar:file URL with !/assets/ reads the entry from inside the APK. The empty
				// loop blocks the calling thread until the download finishes, so all bytes are
				// present before they are written.
				WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DBName);
                while (!www.isDone)
                {
                }
                System.IO.File.WriteAllBytes(dbPath, www.bytes);
            }
            // Android uses the URI=file: connection string form; the other branch uses data
            // source=.
            m_sql = new SQLiteHelper("URI=file:" + dbPath);
        }
    }

    public static void closeDB()
    {
        if (null != m_sql)
        {
            m_sql.CloseConnection();
            // Resetting to null lets the null check in searchCiTiaoDetail reopen the database
            // later.
            m_sql = null;
        }
    }

	/// <summary>
	/// Doubles each single quote so the text stays inside the quoted SQL literal, e.g. O'x becomes
	/// O''x. Null is passed through and concatenates as an empty string.
	/// </summary>
	private static string escapeSql(string str)
	{
		if (str == null) {
			return str;
		}
		return str.Replace ("'", "''");
	}

	/// <summary>
	/// Looks up one idiom by exact match and fills a CiTiao from the first matching row only: both
	/// exits of the loop body break, so later rows are ignored. When nothing matches, the new
	/// CiTiao comes back with its initial field values.
	/// </summary>
	public static CiTiao searchCiTiaoDetail(string cyName)
	{

		// Opens the language-selected database lazily, which no other query in this class does.
		if (null == m_sql) {
			openDB ();
		}
		
        m_sql.OpenConnection();

        CiTiao ci = new CiTiao();

		string condition = "where idiom='" + escapeSql (cyName) + "'";
		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadDataByWhere ("idiomLib",condition);

        while (reader.Read())
        {
			if (!reader.IsDBNull(reader.GetOrdinal("idiom")))
			{
				ci.chengyu = Global.g_replaceBreakingSpace( reader.GetString(reader.GetOrdinal("idiom")));
			}

			if (!reader.IsDBNull(reader.GetOrdinal("pronounce")))
			{
				ci.pinyin = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("pronounce")));
			}

			if (!reader.IsDBNull(reader.GetOrdinal("explain")))
			{
				ci.mean = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("explain")));
			}

			// A null provenance falls through and sets chuchu to an empty string; either way the
			// loop ends after this row.
			if (!reader.IsDBNull (reader.GetOrdinal ("provenance"))) {
				ci.chuchu = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("provenance")));
				break;
			}



			ci.chuchu = "";
			break;
        }
        m_sql.CloseConnection();

        return ci;
	}

	/// <summary>
	/// Same exact-match, first-row lookup as searchCiTiaoDetail, but it uses m_sql without a null
	/// check, so openDB must have been called before.
	/// </summary>
	public static CiTiao searchCiTiao(string txt)
    {
        m_sql.OpenConnection();

        CiTiao ci = new CiTiao();

		string condition = "where idiom='" + escapeSql (txt) + "'";
		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadDataByWhere ("idiomLib",condition);

        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("idiom")))
            {
                ci.chengyu = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("idiom")));
            }

            if (!reader.IsDBNull(reader.GetOrdinal("pronounce")))
            {
                ci.pinyin = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("pronounce")));
            }

            if (!reader.IsDBNull(reader.GetOrdinal("explain")))
            {
                ci.mean = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("explain")));
            }

            if (!reader.IsDBNull(reader.GetOrdinal("provenance")))
            {
                ci.chuchu = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("provenance")));
                break;
            }
            

            ci.chuchu = "";
            break;
        }
        m_sql.CloseConnection();

        return ci;
    }

    /// <summary>
    /// Returns every idiom that contains txt as a substring, skipping rows whose idiom is null. An
    /// empty txt adds no WHERE clause, so all rows of idiomLib come back. A % or _ in txt is not
    /// escaped and acts as a LIKE wildcard.
    /// </summary>
    public static List<string> searchCyByName(string txt)
    {
        m_sql.OpenConnection();

		List<string> list = new List<string>();

		string condition = "";
		if (txt != "") {
			condition = "where idiom like'%" + escapeSql (txt) + "%'";
		}

		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadDataByWhereForCyTable("idiomLib",condition);

        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("idiom")))
            {
                string ci = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("idiom")));

                list.Add(ci);
            }
        }
        m_sql.CloseConnection();

        return list;
    }

	/// <summary>
	/// Builds the quiz list for one index from two question sets read in order: idiom questions
	/// first, literature questions appended after. List positions follow that order.
	/// </summary>
	public static List<QUIZ_RECORD> getQuestionDataForQuiz(int index)
	{
		m_sql.OpenConnection();
		List<QUIZ_RECORD> lqr = new List<QUIZ_RECORD>();
		QUIZ_RECORD qr = new QUIZ_RECORD();

		// 成语题
		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadQuestionData_cy(index);

		while (reader.Read())
		{

			if (!reader.IsDBNull(reader.GetOrdinal("question")))
			{
				qr.questionStr = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("question")));
			}

			if (!reader.IsDBNull(reader.GetOrdinal("option")))
			{
				string optList = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("option")));
				// Options are stored as one |-separated string, so A|B|C becomes three entries.
				qr.opts = optList.Split('|');
			}

			if (!reader.IsDBNull (reader.GetOrdinal ("review"))) {
				qr.review = Global.g_replaceBreakingSpace (reader.GetString (reader.GetOrdinal ("review")));
			} else {
				// A null review column becomes an empty string, so this field is not left null by
				// that column.
				qr.review = "";
			}

			if (!reader.IsDBNull (reader.GetOrdinal ("answer"))) {
				// The answer column is read as text and parsed; a non-numeric value makes
				// int.Parse throw FormatException.
				qr.answerIndex = int.Parse( reader.GetString (reader.GetOrdinal ("answer")));
			}


			lqr.Add (qr);
		}

		// 文学常识
		Mono.Data.Sqlite.SqliteDataReader reader_wxcs = m_sql.ReadQuestionData_wxcs(index);

		while (reader_wxcs.Read())
		{

			if (!reader_wxcs.IsDBNull(reader_wxcs.GetOrdinal("question")))
			{
				qr.questionStr = Global.g_replaceBreakingSpace (reader_wxcs.GetString (reader_wxcs.GetOrdinal ("question")));
			}

			if (!reader_wxcs.IsDBNull(reader_wxcs.GetOrdinal("option")))
			{
				string optList = Global.g_replaceBreakingSpace (reader_wxcs.GetString (reader_wxcs.GetOrdinal ("option")));
				qr.opts = optList.Split('|');
			}

			if (!reader_wxcs.IsDBNull (reader_wxcs.GetOrdinal ("review"))) {
				qr.review = Global.g_replaceBreakingSpace (reader_wxcs.GetString (reader_wxcs.GetOrdinal ("review")));
			} else {
				qr.review = "";
			}

			if (!reader_wxcs.IsDBNull (reader_wxcs.GetOrdinal ("answer"))) {
				qr.answerIndex = int.Parse( reader_wxcs.GetString (reader_wxcs.GetOrdinal ("answer")));
			}


			lqr.Add (qr);
		}

		m_sql.CloseConnection ();

		return lqr;
	}

	/// <summary>
	/// Returns the review of the first row whose review is not null, with &lt;br&gt; removed. Rows
	/// with a null review are skipped, and "" comes back when no row has one.
	/// </summary>
	public static string getCYGSDetail(string name)
	{
		m_sql.OpenConnection();

		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadCYGSDetail(name);

		while (reader.Read())
		{
			if (!reader.IsDBNull (reader.GetOrdinal ("review"))) {
				string str = reader.GetString (reader.GetOrdinal ("review")).Replace("<br>","");
				// The connection is closed here because the early return skips the close after the
				// loop.
				m_sql.CloseConnection ();

				return str;
			}
		}

		m_sql.CloseConnection();

		return "";

	}

	/// <summary>
	/// Formats only the first row as Unity rich text: related in colour #668B8B followed by a blank
	/// line, then review in #2F4F4F. A first row with both columns null yields an empty string, and
	/// no row at all also yields "".
	/// </summary>
	public static string getPeopleDetail(string name)
	{
		m_sql.OpenConnection();

		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadPeopleDetail(name);

		while (reader.Read())
		{
			string str = "";

			if (!reader.IsDBNull (reader.GetOrdinal ("related"))) {
				str += "<color=#668B8B>";
				str += reader.GetString (reader.GetOrdinal ("related"));
				str += "</color>\r\n\r\n";
			}


			if (!reader.IsDBNull(reader.GetOrdinal("review")))
			{
				string str2 = reader.GetString (reader.GetOrdinal ("review"));
				str += "<color=#2F4F4F>";
				str += str2;
				str += "</color>\r\n";
			}

			m_sql.CloseConnection();

			return str;
		}

		m_sql.CloseConnection();

		return "";

	}

	/// <summary>
	/// Same first-non-null-review lookup as getCYGSDetail, but the text is cleaned with
	/// g_replaceBreakingSpace instead of having &lt;br&gt; removed.
	/// </summary>
	public static string getGoodsDetail(string name)
	{
		m_sql.OpenConnection();

		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadGoodsDetail(name);

		while (reader.Read())
		{
			if (!reader.IsDBNull (reader.GetOrdinal ("review"))) {
				string str = Global.g_replaceBreakingSpace( reader.GetString (reader.GetOrdinal ("review")));
				m_sql.CloseConnection ();

				return str;
			}
		}

		m_sql.CloseConnection();

		return "";

	}


	/// <summary>
	/// Same two-part rich-text layout as getPeopleDetail, with both parts passed through
	/// g_replaceBreakingSpace.
	/// </summary>
	public static string getBookDetail(string name)
	{
		m_sql.OpenConnection();

		Mono.Data.Sqlite.SqliteDataReader reader = m_sql.ReadBookDetail(name);

		while (reader.Read())
		{
			string str = "";

			if (!reader.IsDBNull (reader.GetOrdinal ("related"))) {
				str += "<color=#668B8B>";
				str += Global.g_replaceBreakingSpace( reader.GetString (reader.GetOrdinal ("related")));
				str += "</color>\r\n\r\n";
			}


			if (!reader.IsDBNull (reader.GetOrdinal ("review"))) {
				string str2 = Global.g_replaceBreakingSpace( reader.GetString (reader.GetOrdinal ("review")));
				str += "<color=#2F4F4F>";
				str += str2;
				str += "</color>\r\n";
			}

			m_sql.CloseConnection ();

			return str;
		}

		m_sql.CloseConnection();

		return "";

	}
}
