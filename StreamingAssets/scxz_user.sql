-- 玩家进度数据库 scxz_user 的 SQL 文本：构建时由 sqlite3 生成 StreamingAssets/scxz_user.json（SQLite 文件），
-- UserDBHandler 首次使用时把它复制到 Application.persistentDataPath。四张表都是空的，列序即 SQLiteHelper.InsertValues 写入的顺序。

CREATE TABLE user_finish_shsb(shsbID INTEGER, gather_index INTEGER, timuID INTEGER, poemID INTEGER, name TEXT, author TEXT, age TEXT);
CREATE TABLE user_finish_feihua(feihuaID INTEGER, timuID INTEGER, poemID INTEGER, name TEXT, author TEXT, age TEXT);
CREATE TABLE user_prize(name TEXT, prize_code TEXT, type TEXT);
CREATE TABLE user_love_shici(poemid INTEGER, timuID INTEGER, name TEXT, author TEXT, age TEXT);
