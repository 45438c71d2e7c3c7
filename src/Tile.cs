/*
 * Controls a letter tile's colour. Selected tiles are light blue, unselected ones white, and tiles
 * shown as hints green. setSuccess keeps the blue and stops unSelected from repainting. m_gridPos
 * holds the tile's cell, with x as column and y as row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour{

    public const int TILE_W = 80;
    public bool m_bSelected;
    /// <summary>
    /// Once this is true, unSelected clears the flag but leaves the colour alone.
    /// </summary>
    bool m_bSuccess;

    public Vector2Int m_gridPos;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void updateSelectedState()
    {
        // Every repaint also resets the scale to 1.
        gameObject.transform.localScale = Vector3.one;

        if (m_bSelected)
        {
            // This is the same colour setSuccess uses, so a solved tile looks selected.
            gameObject.GetComponent<Image>().color = new Color(135f / 255.0f, 206f / 255.0f, 250f / 255.0f);
        }
        else
        {
            gameObject.GetComponent<Image>().color = Color.white;
        }
    }

    public void unSelected()
    {
        m_bSelected = false;
        if (!m_bSuccess)
        {
            updateSelectedState();
        }
    }

    public void setSelected()
    {
        // A repeat call on a tile that is already selected does nothing.
        if (!m_bSelected)
        {
            m_bSelected = true;
            updateSelectedState();
        }
    }

    public void setTipStauts()
    {
        // Only the colour changes; m_bSelected is left as it was.
        gameObject.GetComponent<Image>().color = Color.green;
    }

    public void setSuccess()
    {
        m_bSuccess = true;
        gameObject.GetComponent<Image>().color = new Color(135f / 255.0f, 206f / 255.0f, 250f / 255.0f);
    }

    public void onClick()
    {
    }
}
