// 游戏里的枚举、小结构和关卡信息

// 题目模式：闯天关、飞花令、赏析
public enum TIMU_MODE {
	MODE_SHSB,
	MODE_FEIHUA,
	MODE_SHANGXI,
}

// 题目难度
public enum TIMU_DIFF {
	DIFF_EASY,
	DIFF_MEDIUM,
	DIFF_HARD,
}

// 语言版本：简体、繁体
public enum MyLanguageType {
	LAN_TYPE_CH,
	LAN_TYPE_CH_TR,
}

// 当前关卡：gameName 为 "KTCS"、"TELREVAN" 或 "WT"
public class PassInfo {
	/// <summary>
	/// SelectLevelWin maps each of these names to a title, a level cap and a scene; any other value
	/// gives an empty title, no level buttons and an empty scene name.
	/// </summary>
	public string gameName;
	public int passNum;
}

// 闯天关的关键词
public struct KEYWORD {
	public string shsbID;
	public string timuID;
	public string keyword;
	public string poemid;
	public string gather_index;
}

// 飞花令里一个令下的一首诗
public struct Ling_ITEM {
	public string feihuaID;
	public string timuID;
	public string ling;
	public string zhaiYao;
	public string author;
	public bool bFinish;
}

// 令牌
public struct Ling_Pai {
	public string ling;
	public bool enable;
}

// 闯天关的一本书
public struct GATHER_ITEM {
	/// <summary>
	/// gatherListItem copies this into UserData.g_shsbcurrGather when the book is clicked; KEYWORD
	/// keeps a gather index as a string.
	/// </summary>
	public int gather_index;
	public bool usedSelectKeyword;
	public int allTimu;
	/// <summary>
	/// gatherListItem shows these as finished/all, e.g. 3 and 10 give "3/10".
	/// </summary>
	public int finishedTimu;
	public string name;
	public string picName;
}

namespace ReuseScroller {
	// 令牌列表里一行的数据
	public struct LingPaiItemData {
		public string feihuaID;
		public string timuID;
		public string ling;
		public string zhaiYao;
		public string author;
		/// <summary>
		/// LingPaiItem shows 已完成 when this is true and copies it into
		/// UserData.g_runningData.bFinished_feihuaTimu before loading GameScene.
		/// </summary>
		public bool bFinish;
	}
}
