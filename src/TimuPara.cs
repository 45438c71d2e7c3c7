using UnityEngine;


public class TimuPara
{
    public TIMU_MODE mode; //ktccs 或者 oljj
    public string timuID = "";         //闯天关的题目ID
    public string shsbID = "";         //西施是谁的题目ID
    public string gather_index = "";   //诗经古诗词的题目ID
    public string feihuaID = "";       //飞花令的题目ID
    public string poemid = "";       //出塞诗词的题目ID
    public int ktcsTimuID = 1;         // 看图猜古诗的题目ID
    public int telrevanTimuID = 1;         // 听图猜古诗的题目ID
    
    public TimuPara() { }
}
