/*
 * Represents one word on the board as a row of letter tiles paired with a row of blank slots. The
 * constructor creates one Tile prefab per character under gridPanel and a matching Blank under
 * blankPanel. setSuccess is a coroutine that frees each tile's grid cell and marks the tile
 * solved. It then moves each tile onto its blank while shrinking it, and hides the tiles after 0.8
 * seconds. The first move to finish triggers the success effect and the blank handling in
 * WT_GameHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TERM : MonoBehaviour
{
    /// <summary>
    /// Set to true as soon as setSuccess starts.
    /// </summary>
    public bool m_bfinish;

    public string m_str;

    /// <summary>
    /// The two lists are index-aligned: tile i flies to blank i, so both must keep the same length
    /// and order.
    /// </summary>
    public List<GameObject> m_tileList;
    public List<GameObject> m_blankList;


    public TERM(string str)
    {
        m_str = str;

        m_tileList = new List<GameObject>();
        m_blankList = new List<GameObject>();
        for (int i = 0; i < m_str.Length; i++)
        {
            //prefab
            GameObject tileObj = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/WordTiles/Tile"));
            tileObj.transform.parent = GameObject.Find("Canvas/BG/timuPanel/gridPanel").transform;
            // Scale and local position are reset after reparenting, so every new tile starts at
            // scale 1 at the panel origin.
            tileObj.transform.localScale = Vector3.one;
            tileObj.transform.localPosition = Vector3.zero;
            tileObj.transform.Find("Text").GetComponent<Text>().text = m_str[i].ToString();
            m_tileList.Add(tileObj);

            GameObject blankObj = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/WordTiles/Blank"));
            blankObj.transform.parent = GameObject.Find("Canvas/BG/timuPanel/blankPanel").transform;
            blankObj.transform.localScale = Vector3.one;
            blankObj.transform.localPosition = Vector3.zero;
            m_blankList.Add(blankObj);
        }
    }

    public IEnumerator setSuccess(GameObject[,] grid)
    {
        m_bfinish = true;

        bool bfirst = true;
        for (int i = 0; i < m_tileList.Count; i++)
        {
            //remove grid
            grid[m_tileList[i].GetComponent<Tile>().m_gridPos.y,m_tileList[i].GetComponent<Tile>().m_gridPos.x] = null;
            //tile set success state
            m_tileList[i].GetComponent<Tile>().setSuccess();
            // Moving the tile to last sibling draws it above the other tiles while it flies.
            m_tileList[i].transform.SetAsLastSibling();
            // move to blank
            m_tileList[i].transform.DOMove(m_blankList[i].transform.position, 0.8f).OnComplete(() =>
            {
                // bfirst is shared by all the completion callbacks, so only the first tween to
                // finish runs this block.
                if (bfirst)
                {
                    // Uses the middle blank; with 4 blanks that is index 2.
                    Vector3 pos = m_blankList[m_blankList.Count / 2].transform.position;
                    GameObject.Find("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>().createSuccess_Ef(pos);

                    GameObject.Find("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>().removeBlanks(this);
                    GameObject.Find("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>().createBlankTerm(this);
                }
                bfirst = false;
            });
            // scale
            m_tileList[i].transform.DOScale(0.45f, 0.5f);
        }

        //remove 
        yield return new WaitForSeconds(0.8f);
        // The wait matches the 0.8-second move, so the tiles are hidden once they land.
        for (int i = 0; i < m_tileList.Count; i++)
        {
            m_tileList[i].SetActive(false);
        }
    }
}
