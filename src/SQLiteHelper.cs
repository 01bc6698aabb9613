/*
 * Wraps a single Mono.Data.Sqlite connection. Each query method builds SQL text by concatenation
 * and passes it to ExecuteQuery, which makes a command, calls ExecuteReader and keeps the command
 * and reader in fields. CloseConnection cancels and closes whatever those fields hold and clears
 * the connection, and OpenConnection rebuilds it from the stored connection string. Writes such as
 * INSERT, UPDATE, DELETE and CREATE also go through ExecuteReader and hand back a reader. Column
 * values are inserted verbatim, so callers quote strings themselves and pass them through
 * EscapeSql.
 */
using System;
using UnityEngine;
using Mono.Data.Sqlite;

public class SQLiteHelper
{
    private SqliteConnection dbConnection;
    /// <summary>
    /// Only the latest command and reader are kept; each ExecuteQuery call overwrites both.
    /// </summary>
    private SqliteCommand dbCommand;
    private SqliteDataReader dataReader;
    /// <summary>
    /// Kept so OpenConnection can rebuild the connection after CloseConnection has nulled it.
    /// </summary>
    private string m_connStr;

    public SQLiteHelper(string connectionString)
    {
        //open connection
        try
        {
            m_connStr = connectionString;
            dbConnection = new SqliteConnection(m_connStr);

            /** 打开数据库时不能带userpwd参数 */
            dbConnection.Open();
        }
        catch (Exception e)
        {
            // Failures are only logged. The connection object may then exist without being open,
            // and OpenConnection, which checks only for null, will not retry.
            Debug.Log(e.Message);
        }
    }

    //转义字符串中的单引号，用于拼接到SQL语句的引号内
    public static string EscapeSql(string value)
    {
        // Doubles every single quote, for example it's becomes it''s. A null value is returned
        // unchanged.
        return value == null ? value : value.Replace("'", "''");
    }

    /**
     * SELECT *FROM table
     * */
    public SqliteDataReader ExecuteQuery(string queryString)
    {
        // A reader returned earlier is not closed here; only the one stored last can be closed by
        // CloseConnection.
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = queryString;
        dataReader = dbCommand.ExecuteReader();
        return dataReader;
    }

    /// <summary>
    /// Does nothing while a connection object exists, even a closed one; it reopens only after
    /// CloseConnection.
    /// </summary>
    public void OpenConnection() {
        if (dbConnection == null) {
            dbConnection = new SqliteConnection (m_connStr);
            dbConnection.Open ();
        } 
    }

    /**
     * CloseConnection
     * */
    public void CloseConnection() {
        //Cancel current executeReader
        if (dbCommand != null)
        {
            dbCommand.Cancel();
        }
        dbCommand = null;

        /*** 删除数据库时需要先关闭DataReader再关闭Connection ***/
        //Cancel current dataReader
        if (dataReader != null)
        {
            dataReader.Close();
        }
        dataReader = null;

        if (dbConnection != null)
        {
            dbConnection.Close();
        }
        dbConnection = null;

    }

    /**
     * SELECT* FROM tableName
     * */
    public SqliteDataReader ReadFullTable(string tableName)
    {
        // The table name is inserted verbatim.
        string queryString = "SELECT * FROM " + tableName;
        return ExecuteQuery(queryString);
    }

    //读取数据 where子句条件因为是自己输入，所以前面自带空格
    public SqliteDataReader ReadDataByWhere(string tableName, string whereStr)
    {
        // whereStr follows one space and must start with its own WHERE keyword; an empty string
        // reads the whole table.
        string queryString = "SELECT * FROM " + tableName + " " + whereStr;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadDataByWhereForCyTable(string tableName, string whereStr)
    {
        // Returns only the idiom column, in the rows' storage order.
        string queryString = "SELECT idiom FROM " + tableName + " " + whereStr + " order by rowid"; //按照数据存放的顺序读取
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadMyCYBook(string whereStr)
    {
        string queryString = "SELECT name FROM myLoveCY " + whereStr;
        return ExecuteQuery(queryString);
    }

    //读取问答题数据
    public SqliteDataReader ReadQuestionData_wxcs(int index)
    {
        // Pages hold two rows: index 3 gives "limit 6,2", which is the seventh and eighth rows.
        int pageSize = 2;
        int startIndex = pageSize * index;
        string queryString = "SELECT * FROM question_wxcs_tb limit " + startIndex + "," + pageSize;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadQuestionData_cy(int index)
    {
        // The index is inserted as a bare number.
        string queryString = "SELECT * FROM question_cy_tb where kindIndex = " + index;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadCYGSNameListFromPrize()
    {
        // Joins the item table to myPrize_tb on code = prize_code and keeps one prize type; Format
        // without arguments returns the text as is.
        string whereStr = string.Format("where code=prize_code  and type='cygs'");
        string queryString = "SELECT name,code,chapterNum, levelNum, review,finish_state FROM cygs_tb,myPrize_tb " + whereStr;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadCYGSDetail(string name)
    {
        string queryString = "SELECT review FROM cygs_tb where name = '" + EscapeSql(name) + "'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadCYGSDetailByCode(string code)
    {
        // The name is the second '_'-separated part: "cygs_abc" gives "abc" and "a_b_c" gives "b".
        // A code without '_' makes the index throw IndexOutOfRangeException.
        string name = code.Split('_')[1];
        string queryString = "SELECT name,review FROM cygs_tb where name = '" + EscapeSql(name) + "'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadPeopleNameListFromPrize()
    {
        string whereStr = string.Format("where code=prize_code  and type='people'");
        string queryString = "SELECT name,code,chapterNum, levelNum, review,finish_state FROM people_tb,myPrize_tb " + whereStr;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadPeopleDetail(string name)
    {
        string queryString = "SELECT related,review FROM people_tb where name = '" + EscapeSql(name) + "'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadPeopleDetailByCode(string code)
    {
        string name = code.Split('_')[1];
        string queryString = "SELECT name,related,review FROM people_tb where name = '" + EscapeSql(name) +"'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadGoodsNameListFromPrize()
    {
        string whereStr = string.Format("where code=prize_code  and type='goods'");
        string queryString = "SELECT name,code,chapterNum, levelNum, review,finish_state FROM goods_tb,myPrize_tb " + whereStr;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadGoodsDetail(string name)
    {
        string queryString = "SELECT review FROM goods_tb where name = '" + EscapeSql(name) + "'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadGoodsDetailByCode(string code)
    {
        string name = code.Split('_')[1];
        string queryString = "SELECT name,review FROM goods_tb where name = '" + EscapeSql(name) + "'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadBookListFromPrize()
    {
        string whereStr = string.Format("where code=prize_code  and type='book'");
        string queryString = "SELECT name,code,chapterNum, levelNum, review,finish_state FROM book_tb,myPrize_tb " + whereStr;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadBookDetail(string name)
    {
        // This is a contains match. EscapeSql handles only quotes, so % or _ in the name still act
        // as LIKE wildcards.
        string queryString = "SELECT related,review FROM book_tb where name like '%" + EscapeSql(name) + "%'";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadBookDetailByCode(string code)
    {
        // Unlike the other ByCode readers, this one matches the whole code against a code column.
        string queryString = "SELECT name,related,review FROM book_tb where code = '" + EscapeSql(code) + "'";
        return ExecuteQuery(queryString);
    }




    /**
	 * InsertInto tableName Values(value1, value2,value3,……)
	 * */
    public SqliteDataReader InsertValues(string tableName, string[] values)
    {
        //获取数据表中字段数目
        SqliteDataReader tableReader = ReadFullTable(tableName);
        // Reads the whole table only to count its columns, then closes that reader before
        // inserting.
        int fieldCount = tableReader.FieldCount;
        tableReader.Close();
        //当插入的数据长度不等于字段数目时引发异常
        if (values.Length != fieldCount)
        {
            // A wrong count throws before any SQL runs. For myLoveCY, UserDBHandler passes exactly
            // two values.
            throw new SqliteException("values.Length!=fieldCount");
        }
        // Values go in unquoted, in table column order, so strings must arrive already wrapped in
        // quotes.
        string queryString = "INSERT INTO " + tableName + " VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            queryString += ", " + values[i];
        }
        queryString += " )";
        return ExecuteQuery(queryString);
    }

    /**
	 * UPDATE tableName SET colName1 = colValue1,colName2 = colValue2… WHERE colName3 = colValue3
	 * */
    public SqliteDataReader UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
    {
        //当字段名称和字段数值不对应时引发异常
        if (colNames.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length");
        }
        // Pairs names and values by index, then appends "WHERE" plus key, operation and value with
        // no spaces, for example prize_code='x'.
        string queryString = "UPDATE " + tableName + " SET " + colNames[0] + "=" + colValues[0];
        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += ", " + colNames[i] + "=" + colValues[i];
        }
        queryString += " WHERE " + key + operation + value;
        return ExecuteQuery(queryString);
    }

    /**
	 * DELETE FROM tableName WHERE colName1 = colValue1 OR colName2 = colValue2…
	 * */
    public SqliteDataReader DeleteValuesOR(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        //当字段名称、操作符号和字段数值数目不一致时引发异常
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
        }
        // Operators join without spaces, so name, "=" and 'x' give name='x'.
        string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + colValues[0];

        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += " OR " + colNames[i] + operations[i] + colValues[i];
        }
        return ExecuteQuery(queryString);
    }

    /**
     * DELETE FROM tableName WHERE colName1 = colValue1 AND colName2 = colValue2…
     * 指定一个字段值即可删除对应数据，其他类似。
	 * */
    public SqliteDataReader DeleteValuesAND(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        //当字段名称、操作符号和字段数值数目不一致时引发异常
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
        }
        // Each extra condition narrows the match, so every condition must hold for a row to be
        // deleted.
        string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + colValues[0];

        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += " AND " + colNames[i] + operations[i] + colValues[i];
        }
        return ExecuteQuery(queryString);
    }

    /**
     * CreateTable tableName(colName1 colType1,colName2 colType2,colName3 colType3)
	 * */
    public SqliteDataReader CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        // The lengths are not compared; a colTypes array shorter than colNames throws
        // IndexOutOfRangeException.
        string queryString = "CREATE TABLE " + tableName + "( " + colNames[0] + " " + colTypes[0];
        for (int i = 1; i < colNames.Length; i++)
        {
            queryString += ", " + colNames[i] + " " + colTypes[i];
        }
        queryString += "  ) ";
        return ExecuteQuery(queryString);
    }

    /**
     * SELECT * FROM tableName WHERE colName operation colValue
     * */
    public SqliteDataReader ReadTable(string tableName, string[] items, string[] colNames, string[] operations, string[] colValues)
    {
        // Selects the listed items; unlike the delete methods, this adds spaces around each
        // operator and joins the conditions with AND.
        string queryString = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            queryString += ", " + items[i];
        }
        queryString += " FROM " + tableName + " WHERE " + colNames[0] + " " + operations[0] + " " + colValues[0] + "";
        for (int i = 1; i < colNames.Length; i++)
        {
            queryString += " AND " + colNames[i] + " " + operations[i] + " " + colValues[i] + " ";
        }
        return ExecuteQuery(queryString);
    }
}
