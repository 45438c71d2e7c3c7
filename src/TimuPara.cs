/*
 * Carries one question identifier per game mode, with mode selecting which applies; string ids
 * default to empty and the two numeric ids to 1.
 */
using UnityEngine;


public class TimuPara
{
    public TIMU_MODE mode; //闯天关、飞花令或赏析
    public string timuID = "";         //闯天关的题目ID
    public string shsbID = "";         //闯天关关键词的ID
    public string gather_index = "";   //闯天关书本的序号
    public string feihuaID = "";       //飞花令的题目ID
    public string poemid = "";       //成语与诗词的题目ID
    public int ktcsTimuID = 1;         // 看图猜古诗的题目ID
    public int telrevanTimuID = 1;         // 偶得佳句的题目ID
    
    public TimuPara() { }
}
