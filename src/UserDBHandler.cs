/*
 * Provides static access to the user's SQLite file through one shared SQLiteHelper. openDB copies
 * the bundled file into persistent storage the first time and opens it; it must be called before
 * anything else, because the other methods dereference m_sql. Each public operation calls
 * OpenConnection, runs its queries, reads the results and calls CloseConnection, so the connection
 * lives only for one call. The data lives in two tables: myLoveCY, a list of names, and
 * myPrize_tb, prize codes with a finish_state of '1' or '0'.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.IO;
using UnityEngine;
using System;

public class UserDBHandler
{
    /// <summary>
    /// Null until openDB runs, and again after closeDB.
    /// </summary>
    private static SQLiteHelper m_sql = null;

    public static void openDB()
    {
        openDB("userDB.json");
    }

    public static void openDB(string DBName)
    {
        // Opening again, even with another file, closes the previous helper first.
        if (m_sql != null)
        {
            closeDB();
        }

        //用户数据存放路径 -- 由于brick引起手机无法执行读写，这里采用read -> write 方式来生成user.db文件
        string filepath;

        if (Application.platform != RuntimePlatform.Android)
        {
            filepath = Path.Combine(Application.persistentDataPath, DBName);
            // The copy happens only when the file is missing, so data already stored persists
            // between runs.
            if (!File.Exists(filepath))
            {
                File.Copy(Path.Combine(Application.streamingAssetsPath, DBName), filepath, true);
            }
            m_sql = new SQLiteHelper("data source=" + filepath);
        }
        else
        {
            String dataDbPath = Application.persistentDataPath + "/" + DBName;
            if (!File.Exists(dataDbPath))
            {
                // On Android the bundled file lives inside the package, so it is read through a
                // jar URL. The loop blocks the calling thread until the download reports done, and
                // the bytes are then written out.
                WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DBName);
                while (!www.isDone)
                {
                }
                File.WriteAllBytes(dataDbPath, www.bytes);
            }
            // Android uses the "URI=file:" connection string form instead of "data source=".
            m_sql = new SQLiteHelper("URI=file:"+ dataDbPath);
        }
    }

    public static void closeDB()
    {
        if (m_sql != null)
        {
            m_sql.CloseConnection();
            m_sql = null;
        }
    }

    //add myLoveCy
    public static List<string> searchMyCYBook(string txt)
    {
        List<string> cyNameList = new List<string>();
        string whereClause = "";
        // A null txt also takes this branch; EscapeSql returns null, which concatenates as
        // nothing, giving like '%%' and so every non-null name.
        if (txt!="")
        {
            whereClause = "where name like'%"+SQLiteHelper.EscapeSql(txt)+"%'";
        }
        else
        {
            whereClause = "";
        }

        //加载数据库
        m_sql.OpenConnection();
        SqliteDataReader dataReader = m_sql.ReadMyCYBook(whereClause);
        while (dataReader.Read())
        {
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("name")))
            {
                // Null names are skipped; others pass through Global.g_replaceBreakingSpace before
                // being listed.
                string mycybookName = Global.g_replaceBreakingSpace(dataReader.GetString(dataReader.GetOrdinal("name")));
                cyNameList.Add(mycybookName);
            }
        }
        m_sql.CloseConnection();
        return cyNameList;
    }

    public static void delFromMyCyBook(string name)
    {
        m_sql.OpenConnection();
        // Deletes every row with that name, duplicates included.
        m_sql.DeleteValuesAND("myLoveCY", new[] { "name" }, new[] { "=" }, new[] { "'" + SQLiteHelper.EscapeSql(name) + "'" });
        m_sql.CloseConnection();
    }

    public static void addToMyCyBook(string name)
    {
        m_sql.OpenConnection();
        // The second value is the literal '1'. InsertValues throws unless myLoveCY has exactly two
        // columns.
        m_sql.InsertValues("myLoveCY", new[] { "'" + SQLiteHelper.EscapeSql(name) + "'", "'1'" });
        m_sql.CloseConnection();
    }

    /// <summary>
    /// Returns true on the first row with a non-null name; no rows gives false.
    /// </summary>
    public static bool bExistInMyCyBook(string cyName)
    {
        m_sql.OpenConnection();
        string whereClause = "where name = '" + SQLiteHelper.EscapeSql(cyName) +"'";
        SqliteDataReader dataReader = m_sql.ReadMyCYBook(whereClause);
        while (dataReader.Read())
        {
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("name")))
            {
                m_sql.CloseConnection();
                return true;
            }
        }
        m_sql.CloseConnection();
        return false;
    }

    /// <summary>
    /// prizeName is updated from each row read, even when the result is false. It keeps the
    /// caller's value only if no row matches. The result is true once a row has finish_state "1".
    /// </summary>
    public static bool checkItemInPrizeTB(string prizeCode, ref string prizeName)
    {
        m_sql.OpenConnection();
        string whereClause = "where prize_code = '" + SQLiteHelper.EscapeSql(prizeCode) + "'";
        SqliteDataReader dataReader = m_sql.ReadDataByWhere("myPrize_tb", whereClause);
        while (dataReader.Read())
        {
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("name")))
            {
                prizeName = Global.g_replaceBreakingSpace(dataReader.GetString(dataReader.GetOrdinal("name")));
            }

            if (!dataReader.IsDBNull(dataReader.GetOrdinal("finish_state")))
            {
                if (dataReader.GetString(dataReader.GetOrdinal("finish_state")) == "1")
                {
                    m_sql.CloseConnection();
                    return true;
                }
            }
        }
        m_sql.CloseConnection();
        return false;
    }

    public static bool bFinishInPrizeTB(string prizeCode)
    {
        m_sql.OpenConnection();
        // Same test as checkItemInPrizeTB but filtered in SQL, without returning the name.
        string whereClause = "where prize_code = '" + SQLiteHelper.EscapeSql(prizeCode) + "' and finish_state= '1'";
        SqliteDataReader dataReader = m_sql.ReadDataByWhere("myPrize_tb", whereClause);
        while (dataReader.Read())
        {
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("prize_code")))
            {
                m_sql.CloseConnection();
                return true;
            }
        }
        m_sql.CloseConnection();
        return false;
    }

    public static bool bExistInPrizeTB(string prizeCode)
    {
        // Expects the caller to have opened the connection; savePrizes and removePrizes do so.
        m_sql.OpenConnection();
        string whereClause = "where prize_code = '" + SQLiteHelper.EscapeSql(prizeCode) + "'";
        SqliteDataReader dataReader = m_sql.ReadDataByWhere("myPrize_tb", whereClause);
        while (dataReader.Read())
        {
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("prize_code")))
            {
                // Only the reader is closed: savePrizes and removePrizes go on with the connection.
                dataReader.Close();
                return true;
            }
        }
        dataReader.Close();
        return false;
    }

    public static void savePrizes(List<string> prizeCodeList, List<string> gotPrizeCodeList, int chapterNum, int levelNum)
    {
        m_sql.OpenConnection();

        for (int i = 0; i < prizeCodeList.Count; i++)
        {
            string prizeCode = prizeCodeList[i];
            // The type is the text before the first '_', so "people_X" gives "people". A code with
            // no '_' makes Substring throw ArgumentOutOfRangeException.
            string prizeType = prizeCode.Substring(0 , prizeCode.IndexOf('_'));

            string finishState;
            if (gotPrizeCodeList.Exists(p => p == prizeCode))
            {
                finishState = "'1'";
            }
            else
            {
                finishState = "'0'";
            }

            // An existing row has only finish_state changed; chapter and level keep the values
            // from the first save.
            if (bExistInPrizeTB(prizeCode)) //exist, update
            {
                m_sql.UpdateValues("myPrize_tb", new[] { "finish_state" }, new[] { finishState}, "prize_code", "=", "'"+ SQLiteHelper.EscapeSql(prizeCode) +"'");
            }
            else
            {
                string prizeName = prizeCode.Split('_')[1];
                // The six values follow the table's column order: name, code, type, chapter,
                // level, finish state.
                m_sql.InsertValues("myPrize_tb", new[] { "'"+ SQLiteHelper.EscapeSql(prizeName) + "'", "'" + SQLiteHelper.EscapeSql(prizeCode) + "'", "'" + SQLiteHelper.EscapeSql(prizeType) + "'", chapterNum.ToString(), levelNum.ToString(), finishState });
            }

        }
        m_sql.CloseConnection();
    }

    public static void removePrizes(List<string> prizeCodeList)
    {
        m_sql.OpenConnection();

        for (int i = 0; i < prizeCodeList.Count; i++)
        {
            string prizeCode = prizeCodeList[i];
            // Codes not already in the table are skipped; nothing is inserted.
            if (bExistInPrizeTB(prizeCode)) //exist, update
            {
                m_sql.UpdateValues("myPrize_tb", new[] { "finish_state" }, new[] { "0" }, "prize_code", "=", "'" + SQLiteHelper.EscapeSql(prizeCode) + "'");
            }
        }
        m_sql.CloseConnection();
    }

    public static List<Prize_ITEM> getPrizeItemListByType( string typeStr)
    {
        List<Prize_ITEM> prizeItemList = new List<Prize_ITEM>();
        m_sql.OpenConnection();
        string whereClause = "where type = '" + SQLiteHelper.EscapeSql(typeStr) + "'";
        // Each row becomes one Prize_ITEM, in the order the reader returns them.
        SqliteDataReader dataReader = m_sql.ReadDataByWhere("myPrize_tb", whereClause); //myPrize_tb
        while (dataReader.Read())
        {
            Prize_ITEM prizeItem = new Prize_ITEM();
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("name")))
            {
                prizeItem.name = Global.g_replaceBreakingSpace(dataReader.GetString(dataReader.GetOrdinal("name")));
            }

            // Null chapter or level becomes 0, so chapter 2 with a null level reads "2-0".
            int chapterNum = 0; 
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("chapterNum")))
            {
                chapterNum = dataReader.GetInt32(dataReader.GetOrdinal("chapterNum"));
            }
            int levelNum = 0;
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("levelNum")))
            {
                levelNum = dataReader.GetInt32(dataReader.GetOrdinal("levelNum"));
            }
            prizeItem.chapterLevelNum = $"{chapterNum}-{levelNum}";

            // A null finish_state leaves bFinish at the Prize_ITEM default.
            if (!dataReader.IsDBNull(dataReader.GetOrdinal("finish_state")))
            {
                if (dataReader.GetString(dataReader.GetOrdinal("finish_state")) == "1")
                {
                    prizeItem.bFinish = true;
                }
                else
                {
                    prizeItem.bFinish = false;
                }
            }

            prizeItemList.Add(prizeItem);
        }
        m_sql.CloseConnection();
        return prizeItemList;
    }


    public static void cleanUserData()
    {
        m_sql.OpenConnection();
        // Removes every row from both user tables; the table definitions remain.
        m_sql.ExecuteQuery("delete from  myLoveCY");
        m_sql.ExecuteQuery("delete from  myPrize_tb");
        m_sql.CloseConnection();
    }
}
