/*
 * Gives static read access to the game's SQLite database through a shared SQLiteHelper held in
 * m_sql. openDB picks the database file for the platform; on Android it first copies the file out
 * of the APK into persistent storage. Each query method opens the default database lazily if m_sql
 * is null, then opens the connection, runs one SQLiteHelper query, copies the non-null columns
 * into a result and closes the connection before returning. Most text columns pass through
 * Global.g_replaceBreakingSpace; prize names and codes, puzzle answers and options, and content
 * read by row id do not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.IO;
using Mono.Data.Sqlite;

public class DBHandler
{
    /// <summary>
    /// Shared by every method; null means no database is open, and each query then calls the
    /// parameterless openDB, so it falls back to the default file even if another name was opened
    /// and later closed.
    /// </summary>
    private static SQLiteHelper m_sql;
    /// <summary>
    /// 打开数据库
    /// </summary>
    public static void openDB()
    {
        openDB("scxz_shuju.json");
    }
    public static void openDB(string DBName)
    {
        // Reopening releases the previous helper's connection first, so switching database names
        // does not leave the old one open.
        if (m_sql != null)
        {
            closeDB();
        }

        // On Android, streaming assets sit packed inside the APK and can't be opened as plain
        // files, so the database is copied out once and SQLite opens the copy.
        if (Application.platform == RuntimePlatform.Android)
        {
            string appVersion = Application.version;
            // The app version is appended directly to the file name with no separator, so each new
            // version copies a fresh database instead of reusing an older one. Copies left by
            // earlier versions are never deleted.
            string pathToWrite = Application.persistentDataPath + "/" + DBName + appVersion;
            if (!File.Exists(pathToWrite))
            {
                // The jar:file URL with "!/assets/" reads an entry inside the APK. The empty loop
                // blocks the calling thread until the whole file has loaded.
                WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DBName);
                while (!loadDB.isDone) { };
                File.WriteAllBytes(pathToWrite, loadDB.bytes);
            }
            m_sql = new SQLiteHelper("URI=file:" + pathToWrite);
        }
        else
        {
            // On other platforms the file in StreamingAssets is opened where it is, with no copy
            // made.
            String filepath = Application.streamingAssetsPath + "/" + DBName;//查询数据库文件名称
            m_sql = new SQLiteHelper("data source=" + filepath);
        }
    }

    public static void closeDB()
    {
        if (m_sql != null)
        {
            // Sets m_sql to null after closing, so the next query reopens the database lazily.
            m_sql.CloseConnection();
            m_sql = null;
        }
    }


    /// <summary>
    /// Reads only the first matching row because of the break. If nothing matches, a fresh RAW_TIMU
    /// with no fields set is returned. Null columns leave their fields at default.
    /// </summary>
    public static RAW_TIMU getTimu(string timuID)
    {
        if (m_sql == null)
        {
            openDB();
        }
        RAW_TIMU raw = new RAW_TIMU();
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.ReadTimu(timuID);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("timuID")))
            {
                raw.timuID = reader.GetInt32(reader.GetOrdinal("timuID"));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("poemid")))
            {
                raw.poemid = reader.GetInt32(reader.GetOrdinal("poemid"));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("level_index")))
            {
                raw.level_index = reader.GetInt32(reader.GetOrdinal("level_index"));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("title")))
            {
                raw.title = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("title")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("content")))
            {
                raw.content = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("content")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("explain")))
            {
                raw.explain = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("explain")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("jiexuan_flag")))
            {
                raw.jiexuan_flag = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("jiexuan_flag")));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("keyword")))
            {
                raw.keyword = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("keyword")));
            }
            // Stops after one row, so extra rows for the same id are ignored.
            break;
        }
        m_sql.CloseConnection();
        return raw;
    }

    /// <summary>
    /// 获取收集的所有线索
    /// </summary>
    /// <returns></returns>
    public static List<KEYWORD> getRawKeywords(int gatherIndex)
    {
        List<KEYWORD> list = new List<KEYWORD>();
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
         SqliteDataReader reader = m_sql.GetTimuKeywordsForSHSB(gatherIndex);
        // The item is created once, before the loop. A column that is null in a row keeps whatever
        // value the previous row wrote.
        KEYWORD item = new KEYWORD();
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("shsbID")))
            {
                item.shsbID = reader.GetInt32(reader.GetOrdinal("shsbID")).ToString();
            }
            if (!reader.IsDBNull(reader.GetOrdinal("timuID")))
            {
                item.timuID = reader.GetInt32(reader.GetOrdinal("timuID")).ToString();
            }
            if (!reader.IsDBNull(reader.GetOrdinal("keyword")))
            {
                item.keyword = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("keyword")));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("poemid")))
            {
                item.poemid = reader.GetInt32(reader.GetOrdinal("poemid")).ToString();
            }
            if (!reader.IsDBNull(reader.GetOrdinal("gather_index")))
            {
                item.gather_index = reader.GetInt32(reader.GetOrdinal("gather_index")).ToString();
            }
            list.Add(item);
        }
        m_sql.CloseConnection();
        return list;
    }

    /// <summary>
    /// 查询诗的信息
    /// </summary>
    /// <returns></returns>
    public static RAW_POEM getPoem(string poemID)
    {
        if (m_sql == null)
        {
            openDB();
        }
        RAW_POEM raw = new RAW_POEM();
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.ReadPoem(poemID);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("poemid")))
            {
                raw.poemid = reader.GetInt32(reader.GetOrdinal("poemid"));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("name")))
            {
                raw.name = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("name")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("author")))
            {
                raw.author = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("author")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("authorDesc")))
            {
                raw.authorDesc = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("authorDesc")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("age")))
            {
                raw.age = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("age")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("content")))
            {
                raw.content = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("content")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("desc1")))
            {
                raw.desc1 = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("desc1")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("desc2")))
            {
                raw.desc2 = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("desc2")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("desc3")))
            {
                raw.desc3 = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("desc3")));

            }
        }
        m_sql.CloseConnection();
        return raw;
    }

    /// <summary>
    /// 查询令id里说有的诗话
    /// </summary>
    /// <returns></returns>
    public static List<Ling_ITEM> getLingList(string ling)
    {
        if (m_sql == null)
        {
            openDB();
        }
        List<Ling_ITEM> list = new List<Ling_ITEM>();
        // Shared across iterations like the item in getRawKeywords, so a null column carries over
        // the previous row's value.
        Ling_ITEM item = new Ling_ITEM();
        item.bFinish = false;
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.ReadLingList(ling);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("feihuaID")))
            {
                item.feihuaID = reader.GetInt32(reader.GetOrdinal("feihuaID")).ToString();

            }
            if (!reader.IsDBNull(reader.GetOrdinal("timuID")))
            {
                item.timuID = reader.GetInt32(reader.GetOrdinal("timuID")).ToString();

            }
            if (!reader.IsDBNull(reader.GetOrdinal("ling")))
            {
                item.ling = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("ling")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("zhaiYao")))
            {
                item.zhaiYao = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("zhaiYao")));

            }
            if (!reader.IsDBNull(reader.GetOrdinal("author")))
            {
                item.author = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("author")));

            }
            list.Add(item);
        }
        m_sql.CloseConnection();
        return list;
    }

    /// <summary>
    /// 查询所有的令牌
    /// </summary>
    /// <returns></returns>
    public static List<string> getAllLingPai()
    {
        if (m_sql == null)
        {
            openDB();
        }
        List<string> list = new List<string>();
        // A row with a null ling adds the previous row's value again, or "" if it is the first
        // row. The list therefore always has one entry per row.
        string item = "";
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.ReadAllLingPai();
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("ling")))
            {
                item = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("ling")));
            }
            list.Add(item);
        }
        m_sql.CloseConnection();
        
        return list;
    }

    /// <summary>
    /// 获取所有的奖牌编码
    /// </summary>
    /// <returns></returns>
    public static List<string> getAllPrize(string type)
    {
        if (m_sql == null)
        {
            openDB();
        }
        List<string> list = new List<string>();
        string item = "";
        m_sql.OpenConnection();
        SqliteDataReader reader = null;
        if (type == "book")
        {
            reader = m_sql.ReadAllPrizeBook();
        }
        else if (type == "people")
        {
            reader = m_sql.ReadAllPrizePeople();
        }
        else if (type == "culture")
        {
            reader = m_sql.ReadAllPrizeCulture();
        }
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("code")))
            {
                // Codes are added exactly as stored, without the Global.g_replaceBreakingSpace
                // step used for text columns. A null code repeats the previous row's code.
                item = reader.GetString(reader.GetOrdinal("code"));
            }
            list.Add(item);
        }
        m_sql.CloseConnection();

        return list;
    }

    /// <summary>
    /// 查询物品名称
    /// </summary>
    /// <param name="prizeCode"></param>
    /// <returns></returns>
    public static string queryPrizeName(string prizeCode)
    {
        if (m_sql == null)
        {
            openDB();
        }
        string name = "";
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.QueryPrizeName(prizeCode);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("name")))
            {
                name = reader.GetString(reader.GetOrdinal("name"));
                break;
            }
        }
        m_sql.CloseConnection();

        return name;
    }

    /// <summary>
    /// 查询物品信息
    /// </summary>
    /// <param name="prizeCode"></param>
    /// <returns></returns>
    public static RAW_PRIZE queryPrizeInfo(string prizeCode)
    {
        RAW_PRIZE prize = new RAW_PRIZE();
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.QueryPrizeInfo(prizeCode);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("name")))
            {
                prize.name = reader.GetString(reader.GetOrdinal("name"));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("review")))
            {
                prize.review = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("review")));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("code")))
            {
                prize.code = Global.g_replaceBreakingSpace(reader.GetString(reader.GetOrdinal("code")));
            }
            break;
        }
        m_sql.CloseConnection();

        return prize;
    }

    /// <summary>
    /// 获取已经收集的诗词数量
    /// </summary>
    /// <returns></returns>
    public static int getSHSBGatherNum(int gather_index)
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        int num = m_sql.getSHSHGatherNum(gather_index);
        m_sql.CloseConnection();
        return num;
    }


    /// <summary>
    /// 获取飞花令的数据数量
    /// </summary>
    /// <returns></returns>
    public static int getFeiHuaGatherNum()
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        int num = m_sql.getFeiHuaGatherNum();
        m_sql.CloseConnection();
        return num;
    }

    /// <summary>
    /// Maps the first row for passNum into answer and poemid; with no row, both stay at their
    /// defaults.
    /// </summary>
    public static RAW_KTCS_TIMU_DATA getKTCSTimu(int passNum)
    {
        RAW_KTCS_TIMU_DATA data = new RAW_KTCS_TIMU_DATA();
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.QueryKTCSTimu(passNum);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("answer")))
            {
                data.answer = reader.GetString(reader.GetOrdinal("answer"));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("poemid")))
            {
                data.poemid = reader.GetInt32(reader.GetOrdinal("poemid"));
            }
            break;
        }
        m_sql.CloseConnection();
        return data;
    }

    /// <summary>
    /// 获取古诗接龙时的题目数据
    /// </summary>
    /// <returns></returns>
    public static RAW_TELREVAN_TIMU_DATA getTELREVANTimu(int timuID)
    {
        RAW_TELREVAN_TIMU_DATA data = new RAW_TELREVAN_TIMU_DATA();
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        SqliteDataReader reader = m_sql.QueryTELREVANTimu(timuID);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("answer")))
            {
                data.answer = reader.GetString(reader.GetOrdinal("answer"));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("opt")))
            {
                data.opt = reader.GetString(reader.GetOrdinal("opt"));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("poemid")))
            {
                data.poemid = reader.GetInt32(reader.GetOrdinal("poemid"));
            }
            break;
        }
        m_sql.CloseConnection();
        // The id is set from the argument even when no row was found, so the result always carries
        // the requested id.
        data.id = timuID;
        return data;
    }

    /// <summary>
    /// Returns the content of the first row the helper finds for rowID, or "" when there is no row
    /// or the value is null. Unlike getTimu, the text is not passed through
    /// Global.g_replaceBreakingSpace.
    /// </summary>
    public static string getContentFromTimuByRowID(int rowID)
    {
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        string ret = "";
        SqliteDataReader reader = m_sql.QueryTimuContentByRowId(rowID);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("content")))
            {
                ret = reader.GetString(reader.GetOrdinal("content"));
            }
            break;
        }
        m_sql.CloseConnection();
        return ret;
    }

    public static string getRandomCYStr()
    {
        // Unity's integer Random.Range excludes the upper bound, so rowID is between 1 and 287
        // inclusive. A row id the table lacks returns "".
        int rowID = UnityEngine.Random.Range(1, 288);
        if (m_sql == null)
        {
            openDB();
        }
        m_sql.OpenConnection();
        string ret = "";
        // Only the data column of the first returned row is used.
        SqliteDataReader reader = m_sql.QueryWTData(rowID);
        while (reader.Read())
        {
            if (!reader.IsDBNull(reader.GetOrdinal("data")))
            {
                ret = reader.GetString(reader.GetOrdinal("data"));
            }
            break;
        }
        m_sql.CloseConnection();
        return ret;
    }
}
