using UnityEngine;
using System;
using Mono.Data.Sqlite;
using System.Data;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SQLiteHelper
{

    private SqliteConnection dbConnection;

    private SqliteCommand dbCommand;

    private SqliteDataReader dataReader;
    private string m_connStr;

    // Sqlite database manipulation class
    public SQLiteHelper(string connectionString)
    {
        try
        {
            m_connStr = connectionString;
            dbConnection = new SqliteConnection(m_connStr);
            dbConnection.Open();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            dbConnection = null;    // OpenConnection 会再试着打开
        }
    }

    //quote a text value as an sql string literal
    public static string ToSqlText(string text)
    {
        return "'" + (text ?? "").Replace("'", "''") + "'";
    }

    //query queryString
    public SqliteDataReader ExecuteQuery(string queryString)
    {
        if (dataReader != null)
        {
            dataReader.Close();     // 上一条查询的 reader 不再用了，换掉前先关上
        }
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = queryString;
        dataReader = dbCommand.ExecuteReader();

        return dataReader;
    }


    //connect to db
    public void OpenConnection()
    {
        if (dbConnection == null)
        {
            dbConnection = new SqliteConnection(m_connStr);
            dbConnection.Open();
        }
    }
    public void CloseConnection()
    {
        if (dbCommand != null)
        {
            dbCommand.Cancel();
        }
        dbCommand = null;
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


    //some query methods
    public SqliteDataReader ReadDataByWhere(string tableName,string whereStr)
    {
        string queryString = "SELECT * FROM "+tableName+" "+whereStr;
        return ExecuteQuery(queryString);

    }

      public SqliteDataReader ReadTimu(int levelIndex,string keyword)
    {
        string queryString = "SELECT * FROM timu where level_index = "+ levelIndex +" and keyword like "+ ToSqlText("%"+ keyword +"%");
        return ExecuteQuery(queryString);
    }
     public SqliteDataReader ReadTimu(string timuID)
    {
        string queryString = "SELECT * FROM timu where timuID = "+ timuID;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader GetTimuKeywordsForSHSB(int gatherIndex)
    {
        string queryString = "select shsbID,shsb_gather.timuID,timu.keyword,timu.poemid,gather_index from shsb_gather,timu where shsb_gather.timuID = timu.timuID";
        queryString += " and shsb_gather.gather_index = " + gatherIndex;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadPoem(string poemID)
    {
        string queryString = "select poem.poemid, poem.name, author.author, author.desc as authorDesc, age.text as age, poem.content, poem.desc1, poem.desc2, poem.desc3 from poem, author, age where poem.age = age.id and poem.author = author.authorid and poem.poemid = "+poemID;
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadAllLingPai()
    {
        string queryString = "select distinct ling from feihua_gather";
        return ExecuteQuery(queryString);
    }

     public SqliteDataReader ReadLingList(string ling)
    {
        string queryString = "select * from feihua_gather where ling = "+ ToSqlText(ling);
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadAllPrizeBook()
    {
        string queryString = "select code from prize_book";
        return ExecuteQuery(queryString);
    }
    public SqliteDataReader ReadAllPrizePeople()
    {
        string queryString = "select code from prize_people";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadAllPrizeCulture()
    {
        string queryString = "select code from prize_culture";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryUserPrizeCode()
    {
        string queryString = "select prize_code from user_prize";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryPrizeName(string prizeCode)
    {
        string tableName = "";
        if (prizeCode.Contains("book"))
        {
            tableName = "prize_book";
        }
        else if (prizeCode.Contains("people"))
        {
            tableName = "prize_people";
        }
        else if (prizeCode.Contains("culture"))
        {
            tableName = "prize_culture";
        }
        string queryString = string.Format("select name from {0} where code =  {1}",tableName,ToSqlText(prizeCode));
        return ExecuteQuery(queryString);
    }
    
     public SqliteDataReader QueryPrizeInfo(string prizeCode)
    {
        string tableName = "";
        if (prizeCode.Contains("book"))
        {
            tableName = "prize_book";
        }
        else if (prizeCode.Contains("people"))
        {
            tableName = "prize_people";
        }
        else if (prizeCode.Contains("culture"))
        {
            tableName = "prize_culture";
        }
        string queryString = string.Format("select * from {0} where code =  {1}",tableName,ToSqlText(prizeCode));
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryKTCSTimu(int timuID)
    {
        string tableName = "timu_ktcs";
        string queryString = string.Format("select * from {0} where rowid =  {1}", tableName, timuID);
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryTELREVANTimu(int timuID)
    {
        string tableName = "timu_telrevan";
        string queryString = string.Format("select * from {0} where id =  {1}", tableName, timuID);
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryWTData(int row_id)
    {
        string tableName = "wt_data";
        string queryString = string.Format("select * from {0} where rowid =  {1}",tableName,row_id);
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader QueryTimuContentByRowId(int rowID)
    {
        string tableName = "timu";
        string queryString = string.Format("select content from {0} where rowid =  {1}",tableName,rowID);
        return ExecuteQuery(queryString);
    }

    //read full table
    public SqliteDataReader ReadFullTable(string tableName)
    {
        string queryString = "SELECT * FROM " + tableName;
        return ExecuteQuery(queryString);
    }

    public void addRecordToFinishSHSB(string shsbID, string gather_index,string timuID,string poemID,string name,string author,string age){
        InsertValues("user_finish_shsb",new string[]{shsbID,gather_index,timuID,poemID,ToSqlText(name),ToSqlText(author),ToSqlText(age)});
    }

    public void addRecordToFinishFEIHUA(string feihuaID,string timuID,string poemID,string name,string author,string age){
        InsertValues("user_finish_feihua",new string[]{feihuaID,timuID,poemID,ToSqlText(name),ToSqlText(author),ToSqlText(age)});
    }

     public void addRecordToUserPrize(string prizeCode,string name,string type){
        InsertValues("user_prize",new string[]{ToSqlText(name), ToSqlText(prizeCode),ToSqlText(type)});
    }

    public void addRecordToUserLoveShici(string poemid,string timuID,string name,string author,string age){
        InsertValues("user_love_shici",new string[]{poemid,timuID,ToSqlText(name),ToSqlText(author),ToSqlText(age)});
    }

    public void delRecordFromUserLoveShici(string poemid){
        DeleteValuesAND("user_love_shici", new string[]{"poemid"},new string[]{"="},new string[]{poemid});
    }
    public SqliteDataReader QueryLoveShici(string poemid)
    {
        string queryString = string.Format("select * from user_love_shici where poemid =  {0}",poemid);
        return ExecuteQuery(queryString);
    }

    public bool queryExist(string table,string fieldName,string value)
    {
        string queryString = string.Format("select * from {0} where {1} =  {2}",table,fieldName,value);
        SqliteDataReader data = ExecuteQuery(queryString);
        return data.Read();
    }

    //insert into mytable values(values[0],values[1],...);
    public SqliteDataReader InsertValues(string tableName, string[] values)
    {
        //is the number of values equal to the number of fields?
        int fieldCount = ReadFullTable(tableName).FieldCount;
        if (values.Length != fieldCount)
        {
            throw new SqliteException("values.Length!=fieldCount");
        }

        string queryString = "INSERT INTO " + tableName + " VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            queryString += ", " + values[i];
        }
        queryString += " )";
        return ExecuteQuery(queryString);
    }



    //update mytable set col = value where key = value;
    public SqliteDataReader UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
    {
        //if colNames are not the same to colValues amount
        if (colNames.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length");
        }

        string queryString = "UPDATE " + tableName + " SET " + colNames[0] + "=" + colValues[0];
        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += ", " + colNames[i] + "=" + colValues[i];
        }
        queryString += " WHERE " + key + operation + value;
        return ExecuteQuery(queryString);
    }



    //delete * from mytable where col1 = ‘value'or col2 = ‘value2’ ...;
    public SqliteDataReader DeleteValuesOR(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        //if colNames || operations are not the same to colValues amount
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length " +
                "|| operations.Length!=colNames.Length " +
                "|| operations.Length!=colValues.Length");
        }



        string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + colValues[0];
        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += " OR " + colNames[i] + operations[i] + colValues[i];
        }
        return ExecuteQuery(queryString);
    }



    //delete * from mytable where col1 = ‘value' and col2 = ‘value2’ ...;
    public SqliteDataReader DeleteValuesAND(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        //if colNames || operations are not the same to colValues amount
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length " +
                "|| operations.Length!=colNames.Length " +
                "|| operations.Length!=colValues.Length");
        }
        string queryString = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + colValues[0];
        for (int i = 1; i < colValues.Length; i++)
        {
            queryString += " AND " + colNames[i] + operations[i] + colValues[i];
        }
        return ExecuteQuery(queryString);
    }



    //create table if not exists 'mytable' (colName[1] type,colName[2] type....)
    public SqliteDataReader CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        string queryString = "CREATE TABLE " + tableName + "( " + colNames[0] + " " + colTypes[0];
        for (int i = 1; i < colNames.Length; i++)
        {
            queryString += ", " + colNames[i] + " " + colTypes[i];
        }
        queryString += "  ) ";
        return ExecuteQuery(queryString);
    }



    //SELECT * FROM mytable WHERE col1='value1' AND col2!='value2' Or col3>5 ...
    public SqliteDataReader ReadTable(string tableName, string[] items, string[] colNames, string[] operations, string[] colValues)
    {
        string queryString = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            queryString += ", " + items[i];
        }
        queryString += " FROM " + tableName + " WHERE " + colNames[0] + " " + operations[0] + " " + colValues[0];
        for (int i = 1; i < colNames.Length; i++)
        {
            queryString += " AND " + colNames[i] + " " + operations[i] + " " + colValues[i] + " ";

        }
        return ExecuteQuery(queryString);
    }

    public int getSHSHGatherNum(int gather_index)
    {
        int num = 0;
        string queryString = string.Format("select   count(distinct(shsbID)) as shshnum from shsb_gather where gather_index={0}",gather_index);
        SqliteDataReader data = ExecuteQuery(queryString);
        if (data.Read() && !data.IsDBNull(data.GetOrdinal("shshnum")))
        {
            num = data.GetInt32(data.GetOrdinal("shshnum"));
        }
        return num;
    }

    public int getFeiHuaGatherNum()
    {
        int num = 0;
        string queryString = string.Format("select   count(distinct(feihuaID)) as feihuanum from feihua_gather");
        SqliteDataReader data = ExecuteQuery(queryString);
        if (data.Read() && !data.IsDBNull(data.GetOrdinal("feihuanum")))
        {
            num = data.GetInt32(data.GetOrdinal("feihuanum"));
        }
        return num;
    }

    public int getFinishedFeiHuaGatherNum()
    {
        int num = 0;
        string queryString = string.Format("select   count(distinct(feihuaID)) as feihuanum from user_finish_feihua");
        SqliteDataReader data = ExecuteQuery(queryString);
        if (data.Read() && !data.IsDBNull(data.GetOrdinal("feihuanum")))
        {
            num = data.GetInt32(data.GetOrdinal("feihuanum"));
        }
        return num;
    }
    
         public int getFinishedSHSHGatherNum(int gather_index)
    {
        int num = 0;
        string queryString = string.Format("select count(distinct(timuID)) as shshnum " +
        " from user_finish_shsb where gather_index ={0}",gather_index);
        SqliteDataReader data = ExecuteQuery(queryString);
        if (data.Read() && !data.IsDBNull(data.GetOrdinal("shshnum")))
        {
            num = data.GetInt32(data.GetOrdinal("shshnum"));
        }
        return num;
    }

    public SqliteDataReader ReadFinishedSHSBGatherInfo(string gather_index)
    {
        string queryString = "select poemID, timuID, name,author,age from user_finish_shsb where user_finish_shsb.gather_index="+gather_index;
        return ExecuteQuery(queryString);
    }

     public SqliteDataReader ReadFinishedFeiHuaGatherInfo()
    {
        string queryString = string.Format ("select poemID, timuID, name,author,age from user_finish_feihua");
        return ExecuteQuery(queryString);
    }

}
