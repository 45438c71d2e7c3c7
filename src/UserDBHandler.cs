/*
 * Stores and reads a player's progress in a local SQLite file through one shared static
 * SQLiteHelper. openDB copies the packaged database into the persistent data folder the first
 * time, then opens it there. Every public method opens the file lazily if no helper exists, calls
 * OpenConnection, runs its queries, reads every row it needs and only then calls CloseConnection,
 * because closing also closes the open reader. The RAW_ classes are plain records that the query
 * methods fill field by field from named columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
public class RAW_TIMU
{
    public int timuID;
    public String title = "";
    public String content = "";
    public String explain = "";
    public String jiexuan_flag = "";
    public String keyword = "";
    public String ling = "";
    public int poemid;
    public int level_index;
}
public class RAW_POEM
{
    public int poemid;
    public String name = "";
    public String author = "";
    public String authorDesc = "";
    public String age = "";
    public String content = "";
    public String desc1 = "";
    public String desc2 = "";
    public String desc3 = "";
    /// <summary>
    /// Stays "-1" when the timuID column is NULL, and saveLovePoem writes this string unquoted as
    /// the row's timuID.
    /// </summary>
    public String timuID = "-1";
}
/// <summary>
/// getPrizeItemListByType fills name, code and type from user_prize; review is not set there.
/// </summary>
public class RAW_PRIZE
{
    public String name = "";
    public String code = "";
    public String review = "";
    public String type = "";
}
public class RAW_KTCS_TIMU_DATA
{
    public int id;
    public string answer;
    public int poemid;
}
public class RAW_TELREVAN_TIMU_DATA
{
    public int id;
    public string answer;
    public string opt;
    public int poemid;
}
public class UserDBHandler
{

    /// <summary>
    /// Null means no file is open; each public method calls openDB first in that case.
    /// </summary>
    private static SQLiteHelper m_sql;
    public static void openDB()
    {
        // Opened as an SQLite database whatever its extension.
        openDB("scxz_user.json");
    }
    public static void openDB(String DBName)
    {
        if (m_sql != null)
        {
            // Closing first keeps a single helper, so calling this with another name switches
            // files.
            closeDB();
        }
        if (Application.platform != RuntimePlatform.Android)
        {
            string dbPath = System.IO.Path.Combine(Application.persistentDataPath, DBName);
            // Copies only when no copy exists yet, so progress saved in the persistent copy
            // survives later starts; the overwrite flag matters only if the file appears between
            // the check and the copy.
            if (!File.Exists(dbPath))
            {
                File.Copy(System.IO.Path.Combine(Application.streamingAssetsPath, DBName), dbPath, true);
            }
            // Desktop and editor builds use the "data source=" form of the connection string.
            m_sql = new SQLiteHelper("data source=" + dbPath);
        }
        else
        {
            string dbPath = Application.persistentDataPath + "/" + DBName;
            if (!File.Exists(dbPath))
            {
                //伪地址转化实际地址
                WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DBName);
                // Spins until the packaged file has been read, blocking the calling thread
                // meanwhile.
                while (!www.isDone)
                {
                }
                File.WriteAllBytes(dbPath, www.bytes);
            }
            // Android builds use the "URI=file:" form instead.
            m_sql = new SQLiteHelper("URI=file:" + dbPath);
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

    public static List<string> readFinishedSHSBID()
    {
        List<string> list = new List<string>();
        if (m_sql == null)
        {
            openDB();
        }

        // Reopens the connection, because the previous method's CloseConnection left it null.
        m_sql.OpenConnection();

        SqliteDataReader sqReader = m_sql.ReadDataByWhere("user_finish_shsb", "");
        string id = "";
        // When a row's shsbID is NULL the id from the row before is added again, or "" for the
        // first row.
        while (sqReader.Read())
        {
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("shsbID")))
                id = sqReader.GetInt32(sqReader.GetOrdinal("shsbID")).ToString();
            list.Add(id);
        }
        // The whole result is in the list by now, so closing the reader with the connection loses
        // nothing.
        m_sql.CloseConnection();

        return list;

    }

    public static List<string> readFinishedFeiHuaID()
    {
        List<string> list = new List<string>();
        if (m_sql == null)
        {
            openDB();
        }

        m_sql.OpenConnection();

        SqliteDataReader sqReader = m_sql.ReadDataByWhere("user_finish_feihua", "");
        string id = "";
        while (sqReader.Read())
        {
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("feihuaID")))
                id = sqReader.GetInt32(sqReader.GetOrdinal("feihuaID")).ToString();
            list.Add(id);
        }
        m_sql.CloseConnection();

        return list;

    }

    public static void cleanUserData()
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        // Each ExecuteQuery closes the previous reader before the next statement runs; only rows
        // are removed, the four tables remain.
        m_sql.ExecuteQuery("delete from  user_finish_feihua");
        m_sql.ExecuteQuery("delete from  user_finish_shsb");
        m_sql.ExecuteQuery("delete from  user_love_shici");
        m_sql.ExecuteQuery("delete from  user_prize");
        m_sql.CloseConnection();
    }

    public static List<string> queryUserPrize()
    {
        if (m_sql == null)
        {
            openDB();
        }
        List<string> prizeCodeList = new List<string>();

        SqliteDataReader sqReader = null;
        string prizeCode = "";
        m_sql.OpenConnection();
        sqReader = m_sql.QueryUserPrizeCode();
        // As with the ids above, a NULL prize_code adds the previous code again.
        while (sqReader.Read())
        {
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("prize_code")))
                prizeCode = sqReader.GetString(sqReader.GetOrdinal("prize_code"));
            prizeCodeList.Add(prizeCode);
        }

        m_sql.CloseConnection();

        return prizeCodeList;
    }

    public static bool saveFinishTimuSHSB()
    {
        string shsbID = UserData.g_currTimuPara.shsbID;
        string gather_index = UserData.g_currTimuPara.gather_index;
        string timuID = UserData.g_currTimuPara.timuID;
        RAW_POEM poemInfo = UserData.g_currTimu.m_shichi.m_poemInfo;
        bool ret = false;
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();

        // queryExist puts the id unquoted into the filter, e.g. shsbID "12" gives "select * from
        // user_finish_shsb where shsbID =  12"; a row already there makes the save a no-op and the
        // method return false.
        if (!m_sql.queryExist("user_finish_shsb", "shsbID", shsbID))
        {
            // InsertValues first compares these seven values with the table's column count and
            // throws SqliteException on a mismatch; name, author and age are quoted, the ids go in
            // as written.
            m_sql.addRecordToFinishSHSB(shsbID, gather_index, timuID, poemInfo.poemid.ToString(), poemInfo.name, poemInfo.author, poemInfo.age);
            ret = true;
        }
        m_sql.CloseConnection();
        return ret;
    }
    public static bool saveFinishTimuFEIHUA()
    {
        string feihuaID = UserData.g_currTimuPara.feihuaID;
        string timuID = UserData.g_currTimuPara.timuID;
        RAW_POEM poemInfo = UserData.g_currTimu.m_shichi.m_poemInfo;
        bool ret = false;
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();

        if (!m_sql.queryExist("user_finish_feihua", "feihuaID", feihuaID))
        {
            m_sql.addRecordToFinishFEIHUA(feihuaID, timuID, poemInfo.poemid.ToString(), poemInfo.name, poemInfo.author, poemInfo.age);
            ret = true;
        }
        m_sql.CloseConnection();
        return ret;
    }

    public static void savePrize(String prizeCode, String name, string type)
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        // The code is quoted before the check, since queryExist inserts the value as given and
        // prize_code holds text.
        if (!m_sql.queryExist("user_prize", "prize_code", SQLiteHelper.ToSqlText(prizeCode)))
        {

            // The record is written as name, code, type in that column order, not in this call's
            // argument order.
            m_sql.addRecordToUserPrize(prizeCode, name, type);
        }
        m_sql.CloseConnection();
    }

    public static void saveLovePoem(RAW_POEM poem)
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        // The duplicate check is on poemID alone, so a poem is saved to favourites once.
        if (!m_sql.queryExist("user_love_shici", "poemID", poem.poemid.ToString()))
        {
            m_sql.addRecordToUserLoveShici(poem.poemid.ToString(), poem.timuID, poem.name, poem.author, poem.age);
        }
        m_sql.CloseConnection();
    }

    public static List<RAW_POEM> queryUnlockPomeInfo(int gather_index, bool bFeiHua)
    {
        List<RAW_POEM> poemList = new List<RAW_POEM>(); ;
        if (m_sql == null)
        {
            openDB();
        }

        m_sql.OpenConnection();
        SqliteDataReader sqReader = null;
        // For feihua the gather_index argument is not used and every finished feihua row is read.
        if (!bFeiHua)
        {
            sqReader = m_sql.ReadFinishedSHSBGatherInfo(gather_index.ToString());
        }
        else
        {
            sqReader = m_sql.ReadFinishedFeiHuaGatherInfo();
        }
        while (sqReader.Read())
        {
            RAW_POEM poem = new RAW_POEM();
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("poemID")))
                poem.poemid = sqReader.GetInt32(sqReader.GetOrdinal("poemID"));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("timuID")))
                poem.timuID = sqReader.GetInt32(sqReader.GetOrdinal("timuID")).ToString();
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("name")))
                poem.name = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("name")));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("author")))
                poem.author = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("author")));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("age")))
                poem.age = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("age")));

            poemList.Add(poem);
        }

        m_sql.CloseConnection();

        return poemList;
    }

    public static List<RAW_POEM> queryLovePomeInfo()
    {
        List<RAW_POEM> poemList = new List<RAW_POEM>(); ;
        if (m_sql == null)
        {
            openDB();
        }

        m_sql.OpenConnection();
        // Columns are read by name, so the table's column order does not matter here.
        SqliteDataReader sqReader = m_sql.ReadFullTable("user_love_shici");

        while (sqReader.Read())
        {
            RAW_POEM poem = new RAW_POEM();
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("poemid")))
                poem.poemid = sqReader.GetInt32(sqReader.GetOrdinal("poemid"));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("timuID")))
                poem.timuID = sqReader.GetInt32(sqReader.GetOrdinal("timuID")).ToString();
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("name")))
                poem.name = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("name")));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("author")))
                poem.author = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("author")));
            if (!sqReader.IsDBNull(sqReader.GetOrdinal("age")))
                poem.age = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("age")));

            poemList.Add(poem);
        }

        m_sql.CloseConnection();

        return poemList;
    }

    public static void delFromLoveShici(string poemid)
    {
        if (m_sql == null)
        {
            openDB();
        }

        m_sql.OpenConnection();

        // Deletes every favourite row whose poemid equals the value, which is placed in the SQL
        // unquoted.
        m_sql.delRecordFromUserLoveShici(poemid);

        m_sql.CloseConnection();
    }

    public static bool queryLoveShici(String poemid)
    {
        if (m_sql == null)
        {
            openDB();
        }

        m_sql.OpenConnection();

        SqliteDataReader sqReader = m_sql.QueryLoveShici(poemid);
        bool result = false;
        // One matching row is enough; the rest are not read.
        if (sqReader.Read())
        {
            result = true;
        }
        m_sql.CloseConnection();

        return result;
    }

    public static List<RAW_PRIZE> getPrizeItemListByType(string type)
    {
        List<RAW_PRIZE> list = new List<RAW_PRIZE>();

        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();

        SqliteDataReader sqReader = null;

        // For type "book" this gives " where type = 'book'", appended after "SELECT * FROM
        // user_prize".
        string where = string.Format(" where type = {0}", SQLiteHelper.ToSqlText(type));
        sqReader = m_sql.ReadDataByWhere("user_prize", where);
        while (sqReader.Read())
        {
            RAW_PRIZE item = new RAW_PRIZE();

            if (!sqReader.IsDBNull(sqReader.GetOrdinal("name")))
                item.name = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("name")));

            if (!sqReader.IsDBNull(sqReader.GetOrdinal("prize_code")))
                item.code = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("prize_code")));

            if (!sqReader.IsDBNull(sqReader.GetOrdinal("type")))
                item.type = Global.g_replaceBreakingSpace(sqReader.GetString(sqReader.GetOrdinal("type")));

            list.Add(item);
        }
        m_sql.CloseConnection();

        return list;
    }

    public static int getFinishedSHSBGatherNum(int gather_index)
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        // Counts distinct timuID values in user_finish_shsb for this gather index; returns 0 when
        // there is no row or the count is NULL.
        int num = m_sql.getFinishedSHSHGatherNum(gather_index);
        m_sql.CloseConnection();
        return num;

    }

    public static int getFinishedFeiHuaGatherNum()
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        // Counts distinct feihuaID values in user_finish_feihua across all gathers.
        int num = m_sql.getFinishedFeiHuaGatherNum();
        m_sql.CloseConnection();
        return num;

    }




}
